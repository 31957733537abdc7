/*
 * Shows a splash window that runs a caller-supplied environment initializer on a separate thread
 * and displays the progress it reports. The initializer receives a callback, and each value passed
 * to it is marshalled to the UI thread into ProgressContent. The change handler for
 * ProgressContent derives an integer percentage, the label's visibility and its margin. When the
 * initializer returns, closing the window is queued on the dispatcher.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace cyleLio
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Set once in the constructor and invoked only from the worker thread started on Loaded.
        /// </summary>
        private Action<Action<object>> _environmentInitialize;

        public static readonly DependencyProperty ProgressContentProperty =
            DependencyProperty.Register("ProgressContent", typeof(object), typeof(SplashWindow), new PropertyMetadata(ProgressContentChanged));
        public object ProgressContent
        {
            get 
            {
                return (object)GetValue(ProgressContentProperty);
            }
            set 
            {
                SetValue(ProgressContentProperty, value);
            }
        }

        /// <summary>
        /// Runs on the UI thread whenever ProgressContent changes. A fraction such as 0.5 becomes
        /// ProgressValue 50, which is above 0, so the content shows, and the left margin becomes 50
        /// × 2.06 − 15 = 88.
        /// </summary>
        public static void ProgressContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SplashWindow).ProgressValue = (int)(Convert.ToDouble((d as SplashWindow).ProgressContent) * 100);
            var win = d as SplashWindow;
            (d as SplashWindow).ProgressContentVisibility = (d as SplashWindow).ProgressValue > 0 ? Visibility.Visible : Visibility.Collapsed;
            win.ProgressMargin = new Thickness(win.ProgressValue * 2.06 - 15, 0, 0, 6);
        }

        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register("ProgressValue", typeof(int), typeof(SplashWindow));
        public int ProgressValue
        {
            get
            {
                return (int)GetValue(ProgressValueProperty);
            }
            set
            {
                SetValue(ProgressValueProperty, value);
            }
        }

        public static readonly DependencyProperty ProgressMarginProperty =
            DependencyProperty.Register("ProgressMargin", typeof(Thickness ), typeof(SplashWindow ));
        public Thickness ProgressMargin
        {
            get
            {
                return (Thickness)GetValue(ProgressMarginProperty);
            }
            set
            {
                SetValue(ProgressMarginProperty, value);
            }
        }
        
        public static readonly DependencyProperty ProgressContentVisibilityProperty =
            DependencyProperty.Register("ProgressContentVisibility", typeof(Visibility), typeof(SplashWindow));
        public Visibility ProgressContentVisibility
        {
            get
            {
                return (Visibility)GetValue(ProgressContentVisibilityProperty);
            }
            set
            {
                SetValue(ProgressContentVisibilityProperty, value);
            }
        }
        
        public SplashWindow(Action<Action<object>> environmentInitialize)
        {
            InitializeComponent();
            // Stays hidden until the first positive progress value arrives.
            ProgressContentVisibility = Visibility.Collapsed;
            _environmentInitialize = environmentInitialize;
            this.Loaded += SplashWindow_Loaded;
        }
        
        private void SplashWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The initializer runs off the UI thread so the window can keep rendering. Every
            // dependency property update goes through the Dispatcher because those properties can
            // only be set on the thread that owns the window.
            Thread progress = new Thread(() =>
            {
                _environmentInitialize((o) => {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => { this.ProgressContent = o; }));
                });
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => {
                    this.Close();
                }));
            });
            progress.Start();
        }
    }
}
