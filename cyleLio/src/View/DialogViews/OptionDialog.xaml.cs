/*
 * Shows a message window with Yes, No and Cancel buttons and reports which one was pressed. Each
 * button handler picks a DialogBoxResult and passes it to ClickEvent, which raises
 * ButtonClickHandle and then closes the window. Callers must subscribe to ButtonClickHandle before
 * a click to receive the result. Exceptions thrown by subscribers are caught in the handlers, with
 * web errors passed to a separate Helper routine from all other errors.
 */
using System.Windows;
using cyleLio.Common;
using System.Windows.Controls;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// OptionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OptionDialog : Window
    {
        public OptionDialog() {

            InitializeComponent();
            // The icon depends on the theme: exactly "Black" (a case-sensitive comparison) selects
            // Helper.IconPath, and any other value selects EnumLogoPath.ENUM_MessageBox.
            ImageUrl = Helper.Themes.Equals("Black") ? Helper.IconPath : EnumLogoPath.ENUM_MessageBox;
        }

        /// <summary>
        /// Registered as a dependency property so the XAML can bind to it; it defaults to null
        /// until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(OptionDialog), new PropertyMetadata(null));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(string), typeof(OptionDialog), new PropertyMetadata(null));

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

       
        #region 点击事件
        /// <summary>
        /// Receives the DialogBoxResult matching the button that was pressed.
        /// </summary>
        public delegate void ButtonClick(DialogBoxResult result);

        public event ButtonClick ButtonClickHandle;

        private void btnOnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClickEvent(DialogBoxResult.Yes);
            }
            catch (System.Net.WebException webExc)
            {
                // Pauses in the debugger only when one is attached, then still reports the error
                // through Helper.
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webExc);
            }
            catch (System.Exception exc)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exc);
            }
        }

        /// <summary>
        /// Same pattern as the Yes handler, but reports DialogBoxResult.No.
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClickEvent(DialogBoxResult.No);
            }
            catch (System.Net.WebException webExc)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webExc);
            }
            catch (System.Exception exc)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exc);
            }
        }

        /// <summary>
        /// Same pattern again, reporting DialogBoxResult.Cancel.
        /// </summary>
        private void btnOnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClickEvent(DialogBoxResult.Cancel);
            }
            catch (System.Net.WebException webExc)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webExc);
            }
            catch (System.Exception exc)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exc);
            }
        }

        #endregion


        /// <summary>
        /// 按钮点击触发事件
        /// </summary>
        private void ClickEvent(DialogBoxResult Result)
        {
            // The null check lets the window close even when nothing subscribed. Subscribers run
            // before the close, so they can still read the window's state.
            if (ButtonClickHandle != null)//如果还有别的方法订阅了此事件，就执行事件订阅的方法
                ButtonClickHandle(Result);
            // Not reached if a subscriber throws; the exception goes to the calling button handler
            // and the window stays open.
            this.Close();
        }

     
    }
}
