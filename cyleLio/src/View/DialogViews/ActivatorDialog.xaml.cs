/*
 * A license activation window in which the user enters a key in four parts, each held in a
 * dependency property. Pressing the activate button raises ActivateClickHandle with the four
 * strings, so the subscriber, not the dialog, decides whether the key is accepted. The subscriber
 * or the close button ends the dialog through CloseWindow. Holding the left button while moving
 * over the grid drags the window.
 */
using cyleLio.Common;
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace cyleLio.View.DialogViews
{
    public partial class ActivatorDialog : Window
    {
        // 激活事件
        public delegate void ActivateClick(string key1, string key2, string key3, string key4);
        /// <summary>
        /// Stays null until something subscribes, and clicking activate then does nothing.
        /// </summary>
        public event ActivateClick ActivateClickHandle;

        /// <summary>
        /// The empty-string default means a part the user never typed in is passed on as "" and not
        /// null.
        /// </summary>
        public static readonly DependencyProperty LicenseKeyPart1Property = DependencyProperty.Register("LicenseKeyPart1", typeof(string), typeof(ActivatorDialog), new PropertyMetadata(string.Empty));
        public string LicenseKeyPart1
        {
            get { return (string)GetValue(LicenseKeyPart1Property); }
            set { SetValue(LicenseKeyPart1Property, value); }
        }

        public static readonly DependencyProperty LicenseKeyPart2Property = DependencyProperty.Register("LicenseKeyPart2", typeof(string), typeof(ActivatorDialog), new PropertyMetadata(string.Empty));
        public string LicenseKeyPart2
        {
            get { return (string)GetValue(LicenseKeyPart2Property); }
            set { SetValue(LicenseKeyPart2Property, value); }
        }

        public static readonly DependencyProperty LicenseKeyPart3Property = DependencyProperty.Register("LicenseKeyPart3", typeof(string), typeof(ActivatorDialog), new PropertyMetadata(string.Empty));
        public string LicenseKeyPart3
        {
            get { return (string)GetValue(LicenseKeyPart3Property); }
            set { SetValue(LicenseKeyPart3Property, value); }
        }

        public static readonly DependencyProperty LicenseKeyPart4Property = DependencyProperty.Register("LicenseKeyPart4", typeof(string), typeof(ActivatorDialog), new PropertyMetadata(string.Empty));
        public string LicenseKeyPart4
        {
            get { return (string)GetValue(LicenseKeyPart4Property); }
            set { SetValue(LicenseKeyPart4Property, value); }
        }

        public ActivatorDialog()
        {
            // Runs before InitializeComponent, so it gets the window before the XAML content is
            // built.
            Helper.TypeIface_OK(this);
            InitializeComponent();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, so the
                // check keeps plain hovering from calling it.
                if (e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            }
            catch (WebException webEx)
            {
                System.Diagnostics.Debugger.Break();
                Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void btnActivator_Click(object sender, RoutedEventArgs e)
        {
            // Takes the current property values at click time, so the subscriber sees whatever the
            // bindings last wrote.
            if (ActivateClickHandle != null)
                ActivateClickHandle(LicenseKeyPart1, LicenseKeyPart2, LicenseKeyPart3, LicenseKeyPart4);
        }

        public void CloseWindow()
        {
            this.Close();
        }
    }
}
