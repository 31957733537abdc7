/*
 * A window that shows a patient's photos and lets the user pick one to show in a second view. When
 * it loads, it reads the photo data from the main window into PatientPhotos for the XAML to bind
 * to. Clicking an image puts that image's source into ImageUrl. The change callback on ImageUrl
 * then sets IsAuxiliary to Visible, and clicking the auxiliary image collapses it and clears
 * ImageUrl. Every handler catches exceptions, breaks into an attached debugger, and passes the
 * exception to Helper.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Media;
using System.Windows.Controls;
using cyleLio.Common;
using cymeTo.Core;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// VideoView.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoView : Window
    {
        public PhotoView()
        {
            InitializeComponent();

            // The cursor is built from a stream over a relative application resource file and is
            // set after InitializeComponent.
            this.Cursor = new Cursor(Application.GetResourceStream(new Uri("Resources/Default.cur", UriKind.Relative)).Stream);
        }

        #region 属性定义
        /// <summary>
        /// The property holds an ImageSource object rather than a URL string, and ImageUrlChanged
        /// runs whenever its value changes.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
DependencyProperty.Register("ImageUrl", typeof(ImageSource), typeof(PhotoView), new PropertyMetadata(ImageUrlChanged));

        /// <summary>
        /// This stays null until InitPhotos copies in the main window's value.
        /// </summary>
        public static readonly DependencyProperty PatientPhotosProperty =
DependencyProperty.Register("PatientPhotos", typeof(Common.PatientPhoto), typeof(PhotoView), new PropertyMetadata(null));

        /// <summary>
        /// The property is a Visibility that starts as Collapsed, so the auxiliary view is hidden
        /// until an image is chosen.
        /// </summary>
        public static readonly DependencyProperty IsAuxiliaryProperty =
DependencyProperty.Register("IsAuxiliary", typeof(Visibility), typeof(PhotoView), new PropertyMetadata(Visibility.Collapsed));

        public ImageSource ImageUrl
        {
            get { return (ImageSource)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        public Common.PatientPhoto PatientPhotos
        {
            get { return (Common.PatientPhoto)GetValue(PatientPhotosProperty); }
            set { SetValue(PatientPhotosProperty, value); }
        }

        public Visibility IsAuxiliary
        {
            get { return (Visibility)GetValue(IsAuxiliaryProperty); }
            set { SetValue(IsAuxiliaryProperty, value); }
        }

        /// <summary>
        /// Only a non-null value makes the auxiliary view visible, and setting ImageUrl to null
        /// leaves IsAuxiliary as it is. WPF skips this callback when the same value is set again,
        /// but Image_MouseLeftButtonUp_1 resets ImageUrl to null, so choosing any image afterwards
        /// counts as a change.
        /// </summary>
        public static void ImageUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if ((args.NewValue != null))
            {
                PhotoView thisUC = d as PhotoView;
                if (thisUC != null)
                    thisUC.IsAuxiliary = Visibility.Visible;
            }
        }
        #endregion


        #region 事件处理程序
        /// <summary>
        /// InitPhotos catches its own exceptions, so these outer handlers see only exceptions that
        /// escape it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.InitPhotos();
            }
            catch (WebException webEx)
            {
                // The debugger breaks only when one is attached, and the exception still goes to
                // Helper either way.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Minimize hides the window, so the instance stays alive and can be shown again.
                this.Hide();
            }
            catch (WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close also hides the window instead of closing it, so the same PhotoView can be
                // reused.
                this.Hide();
            }
            catch (WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws unless the left mouse button is down, so the check keeps plain
                // mouse movement from raising an error.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // If the sender is not an Image, ImageUrl is cleared, and the callback then leaves
                // the auxiliary view unchanged.
                var image = sender as Image;
                if (image != null)
                    ImageUrl = image.Source;
                else
                    ImageUrl = null;
            }
            catch (WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void Image_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // The visibility is collapsed here because ImageUrlChanged ignores null and would
            // never hide the view.
            IsAuxiliary = Visibility.Collapsed;
            ImageUrl = null;
        }

        #region 初始化列表
        public void InitPhotos()
        {
            try
            {
                // PatientPhotos takes the main window's PatientPhotos value at load time.
                PatientPhotos = Helper.GetMainWindow().VM.PatientPhotos;
            }
            catch (WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion
    }
}
