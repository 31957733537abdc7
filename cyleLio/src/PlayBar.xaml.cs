/*
 * Forwards the play bar's commands and mouse gestures to the PlayBarViewModel held in VM, which
 * owns the plan, the current step index and the thumb state. CanExecute handlers enable each
 * navigation command only when a view model and plan exist and the index has room to move. Execute
 * handlers catch WebException apart from other exceptions and pass each to Helper, breaking into
 * an attached debugger first in most of them. The add-step handlers toggle VM.IsAddStep and ask
 * for confirmation before turning it off, while the size handlers keep the viewer margin and thumb
 * positions in line with the layout.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.ViewModel;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = cyleLio.Common.Helper;
using MsgboxBtn = cyleLio.Common.MessageBoxButton;
using Rs = cyleLio.Properties.Rs;

namespace cyleLio
{
    /// <summary>
    /// PlayBar.xaml 的交互逻辑
    /// </summary>
    public partial class PlayBar : UserControl
    {
        #region 属性

        /// <summary>
        /// The change callback takes no action, so assigning a new view model does not by itself
        /// refresh thumbs or margins; those updates only run from the size-changed handlers.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register(
                "VM",
                typeof(PlayBarViewModel),
                typeof(PlayBar),
                new PropertyMetadata(null,
                    (obj, arg) =>
                    {
                    }
                )
            );

        /// <summary>
        /// Only the CanExecute handlers test this for null; the execute, thumb and size handlers
        /// dereference it directly, so it must be set before they can fire.
        /// </summary>
        public PlayBarViewModel VM
        {
            get
            {
                return (PlayBarViewModel)GetValue(VMProperty);
            }
            set
            {
                SetValue(VMProperty, value);
            }
        }

        #endregion 属性

        #region Constructor

        public PlayBar()
        {
            InitializeComponent();//初始化组件
        }

        #endregion

        #region Event

        /// <summary>
        /// The WebException clause has to come before the general Exception clause, because C#
        /// rejects a catch for a derived type placed after its base type.
        /// </summary>
        private void PlayEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.PlayOrPause();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanFirstEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            // Going to the first step makes sense only when not already there: at index 0 this
            // yields false and the command is disabled.
            e.CanExecute = VM != null && VM.Plan != null && VM.CurrentStepIndex > 0;
        }

        private void FirstEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.GotoFirst();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanPreviousEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.Plan != null && VM.CurrentStepIndex > 0;
        }

        /// <summary>
        /// Unlike the other navigation handlers, this one changes the index directly instead of
        /// calling a view model method, and it does not break into the debugger.
        /// </summary>
        private void PreviousEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Relies on CanPreviousEvent having checked that the index is above 0, so the
                // decrement cannot go below 0 through the command.
                VM.CurrentStepIndex--;
            }
            catch (WebException ex)
            {
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanNextEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            // Next stays enabled while the index is below MaximumStepIndex; with a maximum of 5,
            // index 4 enables it and index 5 disables it.
            e.CanExecute = VM != null && VM.Plan != null && VM.CurrentStepIndex < VM.MaximumStepIndex;
        }

        private void NextEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.GotoNext();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanLastEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.Plan != null && VM.CurrentStepIndex < VM.MaximumStepIndex;
        }

        private void LastEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.GotoLast();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanAddStepEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs at least two steps: a plan with one step, or with a null step list, keeps the
            // command disabled.
            e.CanExecute = VM != null && VM.Plan != null && VM.Plan.Steps!=null && VM.Plan.Steps.Count > 1;
        }

        /// <summary>
        /// A drag arrives as down, then any number of moves, then up; the view model tracks the
        /// drag between these calls, so each event is forwarded without extra logic.
        /// </summary>
        private void ThumbMouseDown(object sender, MouseButtonEventArgs e)
        {
            VM.ThumbMouseDown();
        }

        private void ThumbMouseMove(object sender, MouseEventArgs e)
        {
            VM.ThumbMouseMove(e);
        }

        private void ThumbMouseUp(object sender, MouseButtonEventArgs e)
        {
            VM.ThumbMouseUp();
        }

        private void ThumbSuperMouseDown(object sender, MouseButtonEventArgs e)
        {
            VM.ThumbSuperMouseDown();
        }

        /// <summary>
        /// Turning add-step mode on needs no confirmation. When it is already on, Yes on the prompt
        /// turns it off and No keeps it on, so the final assignment always reflects the user's
        /// choice.
        /// </summary>
        private void btnAddPlan_Checked(object sender, RoutedEventArgs e)
        {
            var isAddStep = false;
            if (VM.IsAddStep == false)
            {
                isAddStep = true;
            }
            else
            {
                if (Helper.MessageBox(Rs.GetStringValue("KS_1949"), MsgboxBtn.YesNo))
                {
                    isAddStep = false;
                }
                else
                {
                    isAddStep = true;
                }
            }
            VM.IsAddStep = isAddStep;
        }

        private void CanAddStepInsertEvent(object sender, CanExecuteRoutedEventArgs e)
        {
            // Inserting is offered only while the main window has no pending insert steps, whether
            // the list is null or empty.
            e.CanExecute = VM != null && VM.MainWindowVM != null && (VM.MainWindowVM.AllInsertSteps == null || VM.MainWindowVM.AllInsertSteps.Count <= 0);
        }

        private void AddStepInsertEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var isAddStep = false;
                if (VM.IsAddStep == false)
                {
                    // The wait tip is shown only on the enabling path, before the prompt, and is
                    // hidden again after the new mode is assigned.
                    Helper.ShowWaitTip(Visibility.Visible);
                    // When enabling, Yes turns the mode on and No leaves it off. This is the
                    // reverse of the disabling branch below, where Yes turns the mode off.
                    if (Helper.MessageBox(Rs.GetStringValue("KS_2296"), MsgboxBtn.YesNo))
                    {
                        isAddStep = true;
                    }
                    else
                    {
                        isAddStep = false;
                    }
                }
                else
                {
                    if (Helper.MessageBox(Rs.GetStringValue("KS_1949"), MsgboxBtn.YesNo))
                    {
                        isAddStep = false;
                    }
                    else
                    {
                        isAddStep = true;
                    }
                }
                VM.IsAddStep = isAddStep;
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void wrapControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The top margin is fixed at 82 and the bottom margin equals this control's current
            // height, so the viewer content keeps clear of the bar as it grows or shrinks.
            VM.DentureViewerVM.ControlMargin = new Thickness(0, 82, 0, this.ActualHeight);
        }

        private void main_grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The thumbs sit at their step's share of the bar's width, so they move with it.
            VM.RefreshThumbs();
        }

        #endregion Event
    }
}
