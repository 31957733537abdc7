/*
 * Implements a modal message dialog whose buttons, labels and icon follow its BoxButton and
 * BoxImage properties. Setting either property runs a static change callback, which forwards to an
 * instance method. For BoxButton that method hides or shows btnCancel, rearranges btnOK and
 * relabels both from ResourceStrings; for BoxImage it picks an icon path for ImageUrl. Callers set
 * Message, BoxButton and BoxImage in an object initialiser and call ShowDialog. Only btnOK sets
 * DialogResult to true, which is the value callers test for.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using cymeTo.ThirdPartyCheck.Properties;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Security.Cryptography;

using System.Windows.Threading;

namespace cymeTo.ThirdPartyCheck
{
    /// <summary>
    /// iFaceDialog.xaml 的交互逻辑
    /// </summary>
    public partial class iFaceDialog
    {
        public static readonly DependencyProperty MessageProperty =
                DependencyProperty.Register(
                    "Message", typeof(string), typeof(iFaceDialog),
                    new PropertyMetadata(null));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// The default labels are looked up from ResourceStrings once, when the type is
        /// initialised, and are later replaced by MessageBoxButtonChange.
        /// </summary>
        public static readonly DependencyProperty Button_CancelProperty =
                DependencyProperty.Register(
                    "Button_Cancel", typeof(string), typeof(iFaceDialog),
                    new PropertyMetadata(ResourceStrings.GetStringValue("Button_Cancel")));

        public string Button_Cancel
        {
            get { return (string)GetValue(Button_CancelProperty); }
            set { SetValue(Button_CancelProperty, value); }
        }
        public static readonly DependencyProperty Button_OKProperty =
                DependencyProperty.Register(
                    "Button_OK", typeof(string), typeof(iFaceDialog),
                    new PropertyMetadata(ResourceStrings.GetStringValue("Button_OK")));
        
        public string Button_OK
        {
            get { return (string)GetValue(Button_OKProperty); }
            set { SetValue(Button_OKProperty, value); }
        }

        /// <summary>
        /// Registered with a change callback only. WPF invokes BoxButtonChanged when the effective
        /// value changes, and it forwards to the instance's MessageBoxButtonChange.
        /// </summary>
        public static readonly DependencyProperty BoxButtonProperty =
                DependencyProperty.Register(
                    "BoxButton", typeof(MessageBoxButton), typeof(iFaceDialog),
                    new PropertyMetadata(BoxButtonChanged));

        public MessageBoxButton BoxButton
        {
            get { return (MessageBoxButton)GetValue(BoxButtonProperty); }
            set { SetValue(BoxButtonProperty, value); }
        }

        public static void BoxButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            iFaceDialog dialog = d as iFaceDialog;
            if (dialog != null)
            {
                dialog.MessageBoxButtonChange();
            }
        }

        public static readonly DependencyProperty BoxImageProperty =
                DependencyProperty.Register(
                    "BoxImage", typeof(MessageBoxImage), typeof(iFaceDialog),
                    new PropertyMetadata(BoxImageChanged));

        public MessageBoxImage BoxImage
        {
            get { return (MessageBoxImage)GetValue(BoxImageProperty); }
            set { SetValue(BoxImageProperty, value); }
        }

        public static void BoxImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            iFaceDialog dialog = d as iFaceDialog;
            if (dialog != null)
            {
                dialog.MessageBoxImageChange();
            }
        }

        /// <summary>
        /// Pack URI of the icon shown in the dialog. It defaults to the message icon and is
        /// overwritten by MessageBoxImageChange.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
                DependencyProperty.Register(
                    "ImageUrl", typeof(string), typeof(iFaceDialog),
                    new PropertyMetadata("/cymeTo.ThirdPartyCheck;component/resources/images/message.png"));

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        public iFaceDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK hides btnCancel with Hidden, which keeps its layout slot, and moves btnOK to column 0
        /// spanning three columns so it fills the button row. OKCancel and YesNo show both buttons
        /// and differ only in their labels, so a Yes is still reported as DialogResult true. Any
        /// other value leaves the buttons unchanged.
        /// </summary>
        private void MessageBoxButtonChange()
        {
            switch (BoxButton)
            { 
                case MessageBoxButton.OK:
                    btnCancel.Visibility = Visibility.Hidden;
                    Grid.SetColumn(btnOK, 0);
                    Grid.SetColumnSpan(btnOK, 3);
                    Button_OK = ResourceStrings.GetStringValue("Button_OK");
                    break; 
                case MessageBoxButton.OKCancel:
                    btnCancel.Visibility = Visibility.Visible;
                    Button_OK = ResourceStrings.GetStringValue("Button_OK");
                    Button_Cancel = ResourceStrings.GetStringValue("Button_Cancel");
                    break;
                case MessageBoxButton.YesNo:
                    btnCancel.Visibility = Visibility.Visible;
                    Button_OK = ResourceStrings.GetStringValue("MessageBoxButton_Yes");
                    Button_Cancel = ResourceStrings.GetStringValue("MessageBoxButton_No");
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Error, Information and Success each map to an icon resource. Any other value keeps the
        /// current ImageUrl, which starts as the message icon.
        /// </summary>
        private void MessageBoxImageChange()
        {
            switch (BoxImage)
            {
                case MessageBoxImage.Error:
                    ImageUrl = @"/cymeTo.ThirdPartyCheck;component/Resources/images/error.png";
                    break;
                case MessageBoxImage.Information:
                    ImageUrl = @"/cymeTo.ThirdPartyCheck;component/Resources/images/message.png";
                    break;
                case MessageBoxImage.Success:
                    ImageUrl = @"/cymeTo.ThirdPartyCheck;component/Resources/images/success.png";
                    break;
                default: break;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a window opened with ShowDialog and makes that call
                // return true.
                this.DialogResult = true;
            }
            catch (System.Net.WebException)
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
            catch (Exception)
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so callers that compare the ShowDialog result with
        /// true treat it as not confirmed.
        /// </summary>
        public void AutoClick()
        {
            Close();
        }
    }
}
