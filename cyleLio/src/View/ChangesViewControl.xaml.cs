/*
 * A WPF user control that holds a dental plan and offers reset and save commands for the changes
 * made to it. Reset is enabled while the plan has changes. It opens a modal dialog, then passes
 * the kinds of change the user ticked to the main window's viewer view model. Save is enabled once
 * the plan has a doctor final step, and copies the comment box text into the plan's record. The
 * executed and text box handlers send web exceptions and other exceptions to separate helper
 * handlers, and break into the debugger first when one is attached.
 */
namespace cyleLio.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using cyleLio.Common;
    using cyleLio.Core.Model;

    public partial class ChangesViewControl : UserControl
    {
        /// <summary>
        /// Registering PlanChanged as the metadata callback makes it run whenever Plan's value
        /// changes on this control, including through a binding; the default value is null.
        /// </summary>
        public static readonly DependencyProperty PlanProperty =
            DependencyProperty.Register(nameof(Plan), typeof(DentalPlan), typeof(ChangesViewControl), new PropertyMetadata(PlanChanged));

        /// <summary>
        /// Plan lives in the dependency property system so XAML can bind it; both CanExecute
        /// handlers treat a null plan as nothing to act on.
        /// </summary>
        public DentalPlan Plan
        {
            get { return (DentalPlan)this.GetValue(PlanProperty); }
            set { this.SetValue(PlanProperty, value); }
        }

        public ChangesViewControl()
        {
            this.InitializeComponent();
        }

        private static void PlanChanged(object o, DependencyPropertyChangedEventArgs e)
        {
            var control = (ChangesViewControl)o;
        }

        #region 按钮事件

        private void ResetCommandCanExecute(object o, CanExecuteRoutedEventArgs e)
        {
            // Reset is offered while the plan has changes to drop.
            e.CanExecute = Plan != null && Plan.HasChanges;
        }

        private void ResetCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var dialog = new ResetChangesDialog { Owner = Window.GetWindow(this) };
                // ShowDialog blocks until the dialog closes; OK resets the kinds left ticked.
                if (dialog.ShowDialog() == true)
                {
                    // The three flags are read after the dialog has closed, and the reset runs on
                    // the viewer view model rather than on Plan itself.
                    Helper.GetMainWindow().VM.DentureViewerVM.ResetChanges(dialog.ResetAttachments, dialog.ResetCuttings, dialog.ResetMovements);
                }
            }
            catch (System.Net.WebException ex)
            {
                // The WebException catch must stay above the general Exception catch, since C#
                // rejects a catch clause that an earlier, broader one already covers.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void SaveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null plan or a missing final step keeps Save disabled.
            e.CanExecute = Plan != null && Plan.DoctorFinalStep != null;
        }

        private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // This needs Plan.Record to be non-null; otherwise the NullReferenceException is
                // passed to Helper.ExceptionHandle below.
                Plan.Record.DoctorComment = (string)txtDoctorComment.Text;
            }
            catch (System.Net.WebException ex)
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

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
            }
            catch (System.Net.WebException ex)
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

        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A comment of only spaces, such as "   ", is cleared when focus leaves the box,
                // so a later save does not keep the blanks.
                if (string.IsNullOrWhiteSpace(txtDoctorComment.Text))
                {
                    txtDoctorComment.Text = null;
                }
            }
            catch (System.Net.WebException ex)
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

        #endregion 按钮事件

        private void CheckedHandler(object sender, RoutedEventArgs e)
        {
        }
    }
}
