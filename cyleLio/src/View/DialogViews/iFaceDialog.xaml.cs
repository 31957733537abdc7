/*
 * A WPF dialog window that shows a message with an icon and one or two buttons, all driven by
 * dependency properties. Setting BoxButton or BoxImage runs a static change callback, which
 * forwards to an instance method that rewrites button captions, visibility and grid placement, or
 * the ImageUrl path. Clicking OK sets DialogResult to true, while AutoClick closes the window
 * without setting it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using cyleLio.Common;
using cyleLio.Properties;
using MessageBoxButton = cyleLio.Common.MessageBoxButton;
using MessageBoxImage = cyleLio.Common.MessageBoxImage;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// iFaceDialog.xaml 的交互逻辑
    /// </summary>
    public partial class iFaceDialog
    {



        // MessageProperty
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(iFaceDialog), new PropertyMetadata(null));
        // Button_CancelProperty
        public static readonly DependencyProperty Button_CancelProperty =
            DependencyProperty.Register("Button_Cancel", typeof(string), typeof(iFaceDialog), new PropertyMetadata(Rs.GetStringValue("MessageBox_Button_Cancel")));


        // Button_OKProperty
        public static readonly DependencyProperty Button_OKProperty =
            DependencyProperty.Register("Button_OK", typeof(string), typeof(iFaceDialog), new PropertyMetadata(Rs.GetStringValue("MessageBox_Button_OK")));

        // BoxButton
        public static readonly DependencyProperty BoxButtonProperty =
            DependencyProperty.Register("BoxButton", typeof(MessageBoxButton), typeof(iFaceDialog),
                new PropertyMetadata(BoxButtonChanged));


        // BoxImage
        public static readonly DependencyProperty BoxImageProperty =
            DependencyProperty.Register("BoxImage", typeof(MessageBoxImage), typeof(iFaceDialog),
                new PropertyMetadata(BoxImageChanged));

        // ImageUrlProperty
        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(string), typeof(iFaceDialog), new PropertyMetadata("/Resource/Image/warning.png"));




        /// <summary>
        /// The change callbacks run only when a value actually changes, so leaving BoxButton or
        /// BoxImage at its type default keeps the XAML layout and the default warning image.
        /// </summary>
        public iFaceDialog()
        {
            // This must run before any BoxButton or BoxImage change, because those handlers use
            // the btnOK and btnCancel elements that the XAML creates.
            InitializeComponent();
        }







        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        /// <summary>
        /// The default caption is looked up once, when the static fields are initialized, and every
        /// dialog shares it until MessageBoxButtonChange overwrites it.
        /// </summary>
        public string Button_Cancel
        {
            get { return (string)GetValue(Button_CancelProperty); }
            set { SetValue(Button_CancelProperty, value); }
        }

        public string Button_OK
        {
            get { return (string)GetValue(Button_OKProperty); }
            set { SetValue(Button_OKProperty, value); }
        }

        /// <summary>
        /// MessageBox 按钮样式
        /// </summary>
        public MessageBoxButton BoxButton
        {
            get { return (MessageBoxButton)GetValue(BoxButtonProperty); }
            set { SetValue(BoxButtonProperty, value); }
        }

        /// <summary>
        /// BoxButton 依赖属性 改变回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="args"></param>
        public static void BoxButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The cast yields null for any other DependencyObject, and the null-conditional call
            // then makes the callback do nothing.
            var dialog = d as iFaceDialog;
            dialog?.MessageBoxButtonChange();
        }
        /// <summary>
        /// MessageBox 图像样式
        /// </summary>
        public MessageBoxImage BoxImage
        {
            get { return (MessageBoxImage)GetValue(BoxImageProperty); }
            set { SetValue(BoxImageProperty, value); }
        }

        /// <summary>
        /// BoxImage 依赖属性 改变回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="args"></param>
        public static void BoxImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // This mirrors BoxButtonChanged: a non-dialog sender is ignored.
            var dialog = d as iFaceDialog;
            dialog?.MessageBoxImageChange();
        }


        /// <summary>
        /// The default is the warning image path, and MessageBoxImageChange replaces it for the
        /// listed image types.
        /// </summary>
        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        /// <summary>
        /// 按钮样式改变
        /// </summary>
        private void MessageBoxButtonChange( )
        {
            // A value with no matching case leaves the visibility, placement and captions as they
            // were.
            switch (BoxButton)
            {
                case MessageBoxButton.OK:
                    // With a single button, Cancel is hidden and OK spans columns 0 to 2 so that
                    // it fills the button row.
                    btnCancel.Visibility = Visibility.Collapsed;
                    Grid.SetColumn(btnOK, 0);
                    Grid.SetColumnSpan(btnOK, 3);
                    // Only the OK caption is reset here, and Button_Cancel keeps whatever text it
                    // had.
                    Button_OK = Rs.GetStringValue("MessageBox_Button_OK");
                    break;
                case MessageBoxButton.YesNo:
                    // Both two-button cases show Cancel again and set both captions from resource
                    // keys.
                    btnCancel.Visibility = Visibility.Visible;
                    Button_OK = Rs.GetStringValue("MessageBox_Button_Yes");
                    Button_Cancel = Rs.GetStringValue("MessageBox_Button_No");
                    break;
                case MessageBoxButton.OKCancel:
                    btnCancel.Visibility = Visibility.Visible;
                    Button_OK = Rs.GetStringValue("MessageBox_Button_OK");
                    Button_Cancel = Rs.GetStringValue("MessageBox_Button_Cancel");
                    break;
            }
        }

        /// <summary>
        /// 图像类型改变
        /// </summary>
        private void MessageBoxImageChange()
        {
            // Any image type without a case keeps the current ImageUrl.
            switch (BoxImage)
            {
                case MessageBoxImage.Information:
                    // The Information icon depends on the theme: when Helper.Themes equals "Dark"
                    // the light variant is used, and any other theme gets the other file.
                    ImageUrl =  (Helper.Themes.Equals("Dark") ? "/Resource/Image/information_light.png" : "/Resource/Image/信息.png");
                    break;
                case MessageBoxImage.Success:
                    ImageUrl = "/Resource/Image/success.png";
                    break;
                case MessageBoxImage.Error:
                    ImageUrl = "/Resource/Image/warning.png";
                    break;
            }
        }



        // 点击Yes 按钮
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // For a window opened with ShowDialog, setting DialogResult closes it and makes
                // ShowDialog return true.
                DialogResult = true;
            }
            catch (System.Net.WebException Ex)
            {
                // When a debugger is attached, execution pauses here before the helper handles the
                // exception.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Helper.WebExceptionHandle(Ex);
            }
            catch (Exception Ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();

                Helper.ExceptionHandle(Ex);
            }
        }

        public void AutoClick()
        {
            // This closes without setting DialogResult, so a modal caller's ShowDialog returns
            // false, not true.
            this.Close();
        }
    }

}
