/*
 * A draggable modal dialog offering three reset choices (attachments, cuttings and movements) as
 * boolean auto-properties. A caller reads them after the dialog returns. OK sets DialogResult to
 * true, while the close button closes the window, so ShowDialog returns false. Each handler breaks
 * into an attached debugger and then passes web exceptions and any others to separate
 * Common.Helper handlers.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using cyleLio.Common;

namespace cyleLio.View
{
    /// <summary>
    /// ResetChangesDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ResetChangesDialog : Window
    {
        #region Public properties

        public bool ResetAttachments { get; set; }
        public bool ResetCuttings { get; set; }
        public bool ResetMovements { get; set; }

        #endregion

        public ResetChangesDialog()
        {
            // All three options start true and are set before InitializeComponent, so any XAML
            // bindings see true from the start. These properties raise no change notification, so
            // later assignments in code will not refresh bound controls.
            ResetAttachments = true;
            ResetCuttings = true;
            ResetMovements = true;

            InitializeComponent();
        }

        #region 窗体事件

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the dialog with ShowDialog returning true. Opened with Show instead, this
                // throws InvalidOperationException, which is caught below.
                DialogResult = true;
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
                // DragMove is valid only while the left button is pressed and would throw
                // otherwise.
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
                // DialogResult stays null here, so the caller sees false and should ignore the
                // flags.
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
