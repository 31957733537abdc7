/*
 * A draggable modal dialog for editing one double, held in the Value dependency property so the
 * XAML can bind to it. OK sets DialogResult to true, Cancel sets it to false, and the close button
 * just closes the window. Every handler uses the same guard: break into an attached debugger, then
 * pass web exceptions and any others to separate Common.Helper handlers.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using cyleLio.Common;

namespace cyleLio.View
{
    /// <summary>
    /// EditValueDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EditValueDialog : Window
    {
        #region Public properties

        /// <summary>
        /// Registered without metadata, so Value starts at 0.0 until a caller or binding sets it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(EditValueDialog));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion

        public EditValueDialog()
        {
            // txtboxValue only exists after InitializeComponent runs. Selecting all its text lets
            // the first keystroke replace the value shown.
            InitializeComponent();

            txtboxValue.SelectAll();
            txtboxValue.Focus();
        }

        #region 窗体事件

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes the window and makes ShowDialog return true. If the
                // window was opened with Show instead, WPF throws InvalidOperationException, which
                // the general catch below handles.
                DialogResult = true;
            }
            catch (System.Net.WebException webEx)
            {
                // Pauses only when a debugger is attached, so the exception can be inspected
                // before it is reported. Normal runs go straight to the handler.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog returns false, the same result as closing without a choice.
                DialogResult = false;
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, so
                // moves without that button are ignored.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing without setting DialogResult leaves it null, so ShowDialog returns
                // false, just as Cancel does.
                Close();
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Common.Helper.ExceptionHandle(ex);
            }
        }

        #endregion
    }
}
