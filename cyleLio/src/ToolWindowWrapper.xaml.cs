/*
 * A WPF window that hosts any view object as its content, uses a cursor loaded from application
 * resources and can be dragged by its header. The close handler hides the window and raises
 * Hidden, while the hide handler only hides it. Wrappers are kept as key and wrapper pairs in an
 * ObservableCollection shared between them. After the window has really closed, RecreatToolWindow
 * moves its view into a fresh wrapper and puts that wrapper into the same slot of the shared list.
 * Each UI handler breaks into an attached debugger and then passes the exception to Helper.
 */
using cyleLio.Common;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace cyleLio
{
    /// <summary>
    ///     ToolWindowWrapper.xaml 的交互逻辑
    /// </summary>
    public partial class ToolWindowWrapper : Window
    {
        public delegate void HiddenEventHander(object sender, EventArgs e);

        /// <summary>
        /// Holds a Visibility, not a bool, and defaults to Collapsed.
        /// </summary>
        public static readonly DependencyProperty IsAuxiliaryProperty =
            DependencyProperty.Register("IsAuxiliary", typeof(Visibility), typeof(ToolWindowWrapper),
                new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(ImageSource), typeof(ToolWindowWrapper),
                new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Registered with no metadata, so it defaults to null; RecreatToolWindow checks for that.
        /// </summary>
        public static readonly DependencyProperty AllToolWindowsProperty =
            DependencyProperty.Register("AllToolWindows",
                typeof(System.Collections.ObjectModel.ObservableCollection<Tuple<string, ToolWindowWrapper>>),
                typeof(ToolWindowWrapper));

        public ToolWindowWrapper()
        {
            InitializeComponent();
            // Each new wrapper opens the resource stream again to build its own Cursor.
            Cursor = new Cursor(
                System.Windows.Application.GetResourceStream(
                    new Uri("Resources/Cursor.cur", UriKind.Relative)).Stream);
            // A WPF window cannot be shown again once it has closed, so the Window event sets the
            // shadowing Closed flag that callers test before deciding to recreate the window.
            base.Closed += (s, e) => Closed = true;
        }

        /// <summary>
        /// Key of this window in the shared tool-window list.
        /// </summary>
        public string UniqueID { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The view the window shows.
        /// </summary>
        public object CurrentToolWindow
        {
            get { return Content; }
            set { Content = value; }
        }

        /// <summary>
        /// True once the window has been closed; a closed window cannot be shown again.
        /// </summary>
        public new bool Closed { get; private set; }

        public void AddView(object view)
        {
            CurrentToolWindow = view;
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void ShowWindow()
        {
            Show();
            Activate();
        }

        /// <summary>
        /// Moves the view of this closed window into a new wrapper, puts that wrapper in its place
        /// in the shared list and shows it.
        /// </summary>
        public void RecreatToolWindow()
        {
            object view = CurrentToolWindow;
            // The view is detached first because a WPF element can have only one parent; making it
            // the content of the new window while this one still holds it would fail.
            CurrentToolWindow = null;
            // The new wrapper shares the same list instance, Title and Owner, but gets its own
            // UniqueID.
            var wrapper = new ToolWindowWrapper { AllToolWindows = AllToolWindows, Title = Title, Owner = Owner };
            wrapper.AddView(view);
            if (AllToolWindows != null)
            {
                // Only the first pair that refers to this wrapper is replaced. Its old key is
                // kept. For example, [("a",w1),("b",this)] becomes [("a",w1),("b",wrapper)], and
                // the collection raises a Replace change.
                var old = AllToolWindows.FirstOrDefault(item => item.Item2 == this);
                if (old != null)
                    AllToolWindows[AllToolWindows.IndexOf(old)] = new Tuple<string, ToolWindowWrapper>(old.Item1, wrapper);
            }
            wrapper.ShowWindow();
        }

        public Visibility IsAuxiliary
        {
            get { return (Visibility)GetValue(IsAuxiliaryProperty); }
            set { SetValue(IsAuxiliaryProperty, value); }
        }

        public ImageSource ImageUrl
        {
            get { return (ImageSource)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<Tuple<string, ToolWindowWrapper>> AllToolWindows
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Tuple<string, ToolWindowWrapper>>)GetValue(AllToolWindowsProperty); }
            set { SetValue(AllToolWindowsProperty, value); }
        }

        public event HiddenEventHander Hidden;

        /// <summary>
        /// Public, so other code can trigger the same hide-and-notify path as the button.
        /// </summary>
        public void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Hide();

                OnHidden();
            }
            catch (System.Net.WebException ex)
            {
                // WebException is caught before Exception so it reaches its own handler instead of
                // the general one.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch (System.Net.WebException ex)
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

        private void grdHeader_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is valid only while the left button is down, so without this check
                // every plain mouse move over the header would throw.
                if (e.LeftButton == MouseButtonState.Pressed) this.DragMove();
            }
            catch (System.Net.WebException ex)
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

        private void OnHidden()
        {
            // The delegate is copied into a local so that a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = Hidden;
            if (handler != null) handler(this, new EventArgs());
        }
    }
}
