/*
 * A dialog window that collects settings for generating a movie: the view mode, quality, speed,
 * and optional doctor and patient text. View and text settings are dependency properties, so XAML
 * bindings see changes to them. Quality and speed are plain field-backed properties. Radio-button
 * handlers set MovieView. OK accepts the dialog, while the close button dismisses it. Each handler
 * except OK breaks into an attached debugger on an exception, then passes it to Helper and
 * swallows it.
 */
using cyleLio.Common;
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace cyleLio.View
{
    /// <summary>
    /// MovieGenerationDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MovieGenerationDialog : Window
    {
        /// <summary>
        /// Registered without metadata, so it holds the enum's zero value until a radio-button
        /// handler assigns it.
        /// </summary>
        public static readonly DependencyProperty MovieViewProperty = DependencyProperty.Register("MovieView", typeof(MovieViewMode), typeof(MovieGenerationDialog));
        public MovieViewMode MovieView
        {
            get => (MovieViewMode)GetValue(MovieViewProperty);
            set => SetValue(MovieViewProperty, value);
        }

        /// <summary>
        /// Plain CLR backing field with no change notification, so a binding will not pick up a
        /// value set from code after it has read it.
        /// </summary>
        private MovieQuality movieQuality;
        public MovieQuality MovieQuality
        {
            get => movieQuality;
            set => movieQuality = value;
        }

        /// <summary>
        /// Like movieQuality, this is a plain field with no notification to bindings.
        /// </summary>
        private MovieSpeed movieSpeed;
        public MovieSpeed MovieSpeed
        {
            get => movieSpeed;
            set => movieSpeed = value;
        }

        /// <summary>
        /// Defaults to false. DoctorName, DoctorPhoneNumber and DoctorWebsite default to null,
        /// since none of them registers metadata.
        /// </summary>
        public static readonly DependencyProperty DisplayDoctorProperty = DependencyProperty.Register("DisplayDoctor", typeof(bool), typeof(MovieGenerationDialog));
        public bool DisplayDoctor
        {
            get => (bool)GetValue(DisplayDoctorProperty);
            set => SetValue(DisplayDoctorProperty, value);
        }

        public static readonly DependencyProperty DoctorNameProperty = DependencyProperty.Register("DoctorName", typeof(string), typeof(MovieGenerationDialog));
        public string DoctorName
        {
            get => (string)GetValue(DoctorNameProperty);
            set => SetValue(DoctorNameProperty, value);
        }

        public static readonly DependencyProperty DoctorPhoneNumberProperty = DependencyProperty.Register("DoctorPhoneNumber", typeof(string), typeof(MovieGenerationDialog));
        public string DoctorPhoneNumber
        {
            get => (string)GetValue(DoctorPhoneNumberProperty);
            set => SetValue(DoctorPhoneNumberProperty, value);
        }

        public static readonly DependencyProperty DoctorWebsiteProperty = DependencyProperty.Register("DoctorWebsite", typeof(string), typeof(MovieGenerationDialog));
        public string DoctorWebsite
        {
            get => (string)GetValue(DoctorWebsiteProperty);
            set => SetValue(DoctorWebsiteProperty, value);
        }

        /// <summary>
        /// Defaults to false, and PatientName defaults to null, until the caller or a binding
        /// assigns them.
        /// </summary>
        public static readonly DependencyProperty DisplayPatientProperty = DependencyProperty.Register("DisplayPatient", typeof(bool), typeof(MovieGenerationDialog));
        public bool DisplayPatient
        {
            get => (bool)GetValue(DisplayPatientProperty);
            set => SetValue(DisplayPatientProperty, value);
        }

        public static readonly DependencyProperty PatientNameProperty = DependencyProperty.Register("PatientName", typeof(string), typeof(MovieGenerationDialog));
        public string PatientName
        {
            get => (string)GetValue(PatientNameProperty);
            set => SetValue(PatientNameProperty, value);
        }

        public MovieGenerationDialog()
        {
            InitializeComponent();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                //左键按下拖动窗口
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is not down, which the check above
                    // prevents. It returns only after the button is released.
                    this.DragMove();
                }
            }
            catch (WebException ex)
            {
                // Breaks only under a debugger. WebException is caught ahead of the general
                // handler so it reaches Helper's web-specific routine.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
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
                // Closing without setting DialogResult makes a ShowDialog call return false, so
                // the caller treats this as a cancel.
                this.Close();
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

        private void rbtnCurrentView_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fires only when this button becomes checked. Unchecking it sets nothing, so
                // MovieView keeps whatever the other button assigned.
                this.MovieView = MovieViewMode.Current;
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

        private void rbtnPresetView_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preset choice maps to MovieViewMode.Mode1.
                this.MovieView = MovieViewMode.Mode1;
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

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, this closes it and makes ShowDialog return true.
            // This handler has no try/catch, so an exception here, such as one from a non-modal
            // window, propagates.
            this.DialogResult = true;
        }
    }
}
