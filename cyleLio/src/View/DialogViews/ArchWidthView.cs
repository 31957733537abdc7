/*
 * Code-behind for a dialog view that exposes upper and lower arch data lists as bindable
 * properties and handles its own chrome. Pressing and dragging on the grid moves the view, the
 * minimize button hides it, and the close button only raises OnClosed, so the subscriber decides
 * what closing means. Every handler wraps its work in the same guard: it breaks into an attached
 * debugger, then sends a WebException to the web handler and any other exception to the general
 * handler.
 */
using cyleLio.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// Interaction logic for ArchWidthView.xaml
    /// </summary>
    public partial class ArchWidthView
    {
        /// <summary>
        /// Parameterless callback that the close button invokes instead of closing the view itself,
        /// so with no subscriber the close button does nothing.
        /// </summary>
        public delegate void onClosed();
        public event onClosed OnClosed;

        /// <summary>
        /// Registered as dependency properties so XAML can bind to them; both default to null until
        /// a list is set, so consumers must allow for null.
        /// </summary>
        public static readonly DependencyProperty UpperArchDataListProperty = DependencyProperty.Register("UpperArchDataList", typeof(System.Collections.Generic.List<AOOData>), typeof(ArchWidthView), new PropertyMetadata(null));
        public static readonly DependencyProperty LowerArchDataListProperty = DependencyProperty.Register("LowerArchDataList", typeof(System.Collections.Generic.List<AOOData>), typeof(ArchWidthView), new PropertyMetadata(null));
        /// <summary>
        /// Wraps the dependency property store, with the getter casting GetValue back to the list
        /// type.
        /// </summary>
        public System.Collections.Generic.List<AOOData> UpperArchDataList
        {
            get { return (System.Collections.Generic.List<AOOData>)GetValue(UpperArchDataListProperty); }
            set { SetValue(UpperArchDataListProperty, value); }
        }
        public System.Collections.Generic.List<AOOData> LowerArchDataList
        {
            get { return (System.Collections.Generic.List<AOOData>)GetValue(LowerArchDataListProperty); }
            set { SetValue(LowerArchDataListProperty, value); }
        }
        public ArchWidthView()
        {
            InitializeComponent();

            this.Loaded += (sender, e) =>
            {
                
            };
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is only valid while the left button is held, so mouse moves without it
                // are ignored.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                if (ex is System.Net.WebException)
                {
                    Helper.WebExceptionHandle(ex as System.Net.WebException);
                }
                if (!(ex is System.Net.WebException))
                {
                    Helper.ExceptionHandle(ex);
                }
            }
        }

        private void BtnMinimize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Hide keeps the instance alive, unlike closing, so it can be shown again with its
                // data lists still set.
                this.Hide();
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // The two type checks are mutually exclusive, so exactly one helper runs for each
                // exception.
                if (ex is System.Net.WebException)
                {
                    Helper.WebExceptionHandle(ex as System.Net.WebException);
                }
                if (!(ex is System.Net.WebException))
                {
                    Helper.ExceptionHandle(ex);
                }
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null-conditional call skips the invoke when no handler is attached, and
                // exceptions thrown by a handler land in the catch below.
                OnClosed?.Invoke();
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                if (ex is System.Net.WebException)
                {
                    Helper.WebExceptionHandle(ex as System.Net.WebException);
                }
                if (!(ex is System.Net.WebException))
                {
                    Helper.ExceptionHandle(ex);
                }
            }
        }
    }
}
