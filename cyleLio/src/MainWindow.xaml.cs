/*
 * Code-behind for the main WPF window. It keeps a MainWindowViewModel in the VM dependency
 * property and turns title-bar, file, camera-view and keyboard actions into calls on that view
 * model. The constructor creates VM before InitializeComponent, because OnInitialized runs when
 * the XAML load finishes and may call VM.OpenPlan for a plan named at startup. OnSourceInitialized
 * hooks the window procedure so another process can send a patient ID. Most handlers catch
 * WebException and other exceptions and pass them to Helper. The private helpers at the end add or
 * remove tagged meshes and axes on an Eyeshot ViewportLayout for a set of tooth block references.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.ViewModel;
using cymeTo.Core.Helpers;
using cymeTo.Core.Message;
using cymeTo.MethodAlgorithm;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;

namespace cyleLio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// P/Invoke declaration of user32's ChangeWindowMessageFilter, which adds a window message
        /// to, or removes it from, this process's User Interface Privilege Isolation message
        /// filter.
        /// </summary>
        [DllImport("user32")]
        public static extern bool ChangeWindowMessageFilter(uint msg, int flags);

        /// <summary>
        /// Binds the four system window commands once the template is applied, so any element that
        /// raises SystemCommands.Close/Restore/Maximize/MinimizeWindowCommand reaches the handlers
        /// below. Restore and maximize are gated by CanResize_CanExecute and minimize by
        /// CanMinimize_CanExecute.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            CommandBindings.Add(new CommandBinding(
                SystemCommands.CloseWindowCommand,
                CloseWindow_Executed));

            CommandBindings.Add(new CommandBinding(
                SystemCommands.RestoreWindowCommand,
                RestoreWindow_Executed,
                CanResize_CanExecute));

            CommandBindings.Add(new CommandBinding(
                SystemCommands.MaximizeWindowCommand,
                MaximizeWindow_Executed,
                CanResize_CanExecute));

            CommandBindings.Add(new CommandBinding(
                SystemCommands.MinimizeWindowCommand,
                MinimizeWindow_Executed,
                CanMinimize_CanExecute));
        }

        /// <summary>
        /// Closing handler that asks for confirmation. On Cancel it clears the pending logout state
        /// and cancels the close. On OK it saves the login time, may start a new instance for a
        /// logout or user switch, closes the window and then kills the current process.
        /// </summary>
        private void ClientArea_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Helper.MessageBox returns false when the OK/Cancel prompt is not confirmed, and
                // that keeps the window open.
                if (!Helper.MessageBox(Properties.Rs.GetStringValue(R_0xa13f18.MLtfBL1f6D(7220)), Common.MessageBoxButton.OKCancel, Common.MessageBoxImage.Information))
                {
                    // Clearing both flags means a later close that the user confirms will not
                    // restart the program with the user chosen for this cancelled attempt.
                    App.IsLogout = false;
                    App.SwitchUser = null;
                    e.Cancel = true;
                }
                else
                {
                    // Writes Helper.LoginTime under the LastLoginTime config node before the
                    // process ends, so it is saved even when the process is killed below.
                    ConfigNode node = ConfigNode.LastLoginTime;
                    Helper.WriteXml(node.ToString(), Helper.LoginTime);

                    if (App.IsLogout)
                    {
                        // The new instance receives the user to switch to as its only argument, in the
                        // "log_name=..&pwd=.." form App.ParseStartupArgs reads. If SwitchUser is
                        // null, it starts with no argument.
                        Process.Start(Application.ResourceAssembly.Location, App.SwitchUser != null ? string.Format("log_name={0}&pwd={1}", App.SwitchUser.log_name, App.SwitchUser.pwd) : null);
                    }

                    // After asking the window to close, the process is ended with Kill rather than
                    // left to the normal dispatcher shutdown. Any work that would run after this
                    // handler returns does not run.
                    SystemCommands.CloseWindow(this);

                    Process sysprocess = Process.GetCurrentProcess();
                    if (sysprocess != null)
                    {
                        sysprocess.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                // The debugger break fires only when a debugger is attached. In every case the
                // exception goes to Helper.ExceptionHandle and the close is not cancelled.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Enables restore and maximize only for ResizeMode CanResize or CanResizeWithGrip. For
        /// example, with CanMinimize or NoResize these commands report false, and buttons bound to
        /// them are disabled.
        /// </summary>
        private void CanResize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Enables minimize for every ResizeMode except NoResize, so a CanMinimize window can
        /// minimize but cannot maximize.
        /// </summary>
        private void CanMinimize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }

        /// <summary>
        /// Executes the bound close command. This raises Closing, so ClientArea_Closing's
        /// confirmation still applies.
        /// </summary>
        private void CloseWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.CloseWindow(this);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Forwards the maximize command to SystemCommands. It is reached only when
        /// CanResize_CanExecute allowed it.
        /// </summary>
        private void MaximizeWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.MaximizeWindow(this);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Forwards the minimize command to SystemCommands. It is reached only when
        /// CanMinimize_CanExecute allowed it.
        /// </summary>
        private void MinimizeWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.MinimizeWindow(this);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Forwards the restore command to SystemCommands. It shares the resize rule with maximize.
        /// </summary>
        private void RestoreWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.RestoreWindow(this);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Click handler that sets WindowState directly. Unlike MinimizeWindow_Executed, it does
        /// not check the ResizeMode-based CanExecute rule.
        /// </summary>
        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Visibility-typed dependency property that XAML can bind to. It defaults to Collapsed
        /// until code sets it.
        /// </summary>
        public System.Windows.Visibility IsWait
        {
            get { return (System.Windows.Visibility)GetValue(IsWaitProperty); }
            set { SetValue(IsWaitProperty, value); }
        }

        public static readonly DependencyProperty IsWaitProperty = DependencyProperty.Register(R_0xa13f18.MLtfBL1f6D(9100), typeof(System.Windows.Visibility), typeof(MainWindow), new PropertyMetadata(System.Windows.Visibility.Collapsed));

        /// <summary>
        /// The window's view model, held as a dependency property so XAML can bind to its members.
        /// Every command handler reads it, and the CanExecute handlers return false while it is
        /// null.
        /// </summary>
        public ViewModel.MainWindowViewModel VM
        {
            get { return (ViewModel.MainWindowViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public static readonly DependencyProperty VMProperty = DependencyProperty.Register(R_0xa13f18.MLtfBL1f6D(5422), typeof(ViewModel.MainWindowViewModel), typeof(MainWindow), new PropertyMetadata(null, OnWindowStateChanged));

        /// <summary>
        /// 200 ms timer started in Window_Loaded. Ticker_Tick uses it with Tick to maximize the
        /// window and then finish showing it.
        /// </summary>
        private DispatcherTimer Ticker = new DispatcherTimer();

        /// <summary>
        /// Two-state counter for Ticker_Tick: 0 means the next tick maximizes, and any value above
        /// 0 means the next tick finishes the reveal and stops the timer.
        /// </summary>
        private int Tick = 0;

        private Random tickNumber = new Random();

        private bool isArrowKey = true;

        private EntityList floorEntity = new EntityList();

        private List<Point3D> listPoint = new List<Point3D>();

        Point3D standardPoint = new Point3D(16.8564, 5.5867, -13.9468);

        Point3D standardPointUp = new Point3D(16.2554, 5.8294, -17.9582);

        private bool isCtrlKeyDown = true;

        /// <summary>
        /// The order matters here. The license string is read first, VM must exist before
        /// InitializeComponent because OnInitialized uses it, and the event handlers are attached
        /// only after the named XAML elements such as titleBar and patientControl exist.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Stores the license value from the config file in Helper.Licensed.
                // CollisionCheckExportModelFile later passes it to DentureControl.Unlock.
                Helper.Licensed = Helper.ReadXml(ConfigNode.Licensed.ToString());
                VM = new MainWindowViewModel();

                InitializeComponent();

                // Rebuilds the denture viewer view model once InitializeComponent has returned.
                VM.WorkAreaVM.RecreateDentureViewerViewModel();

                // 监听用户退出程序
                this.Closing += new System.ComponentModel.CancelEventHandler(ClientArea_Closing);

                this.Loaded += Window_Loaded;
                // Messages raised through GlobalManager.MM from anywhere in the program come back
                // here to be logged and shown in a message box.
                GlobalManager.MM.MessageOutput += LS_MessageOutput;
                titleBar.OnStoryboardBegin += new TitleBar.StoryboardBegin(titleBar_OnStoryboardBegin);

                // PatientControl raises its own drag, double-click and open-file events. These
                // three subscriptions let it move, maximize or restore the window and load a
                // patient's plan.
                patientControl.OnDragMove += new PatientControl.DragMove(patientControl_OnDragMove);
                patientControl.OnDoubleClick += new PatientControl.DoubleClick(patientControl_OnDoubleClick);
                patientControl.OnOpenFile += new PatientControl.OpenFile(patientControl_OnOpenFile);

                // Picks one of two icon images depending on whether Helper.Themes equals a given
                // string. Any other theme value gets the second image.
                this.Icon = (Helper.Themes == R_0xa13f18.MLtfBL1f6D(1516)) ? new BitmapImage(new Uri(R_0xa13f18.MLtfBL1f6D(1652), UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri(R_0xa13f18.MLtfBL1f6D(1532), UriKind.RelativeOrAbsolute));

            }
            catch (WebException webEx)
            {
                // Unlike the other handlers, the constructor breaks into the debugger without
                // first checking Debugger.IsAttached.
                Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Runs once the window is loaded. It loads a cursor from an application resource stream,
        /// stores it in VM.CustomCursor and applies it to the window, then starts the reveal timer
        /// and reads the current DPI ratio for this window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.CustomCursor = new Cursor(App.GetResourceStream(new Uri(R_0xa13f18.MLtfBL1f6D(8048), UriKind.Relative)).Stream);
                this.Cursor = VM.CustomCursor;

                // At 200 ms per tick, the first tick maximizes the window at about 200 ms and the
                // second, at about 400 ms, makes it fully visible and stops the timer.
                Ticker.Interval = new TimeSpan(0, 0, 0, 0, 200);
                Ticker.Tick += new EventHandler(Ticker_Tick);
                Ticker.Start();

                SystemSetting.GetCurrentDPIRadio(this);
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// The HWND exists only from this point, so the hook that receives messages from other
        /// processes is installed here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(AttachmentsDisplay);
                IntPtr handle = source.Handle;
            }
        }

        /// <summary>
        /// Window-procedure hook for message 74. It reads lParam as a CopyDataStruct, converts its
        /// lpData to an int and stores that as Helper.PatientID_Web. It then opens that patient
        /// through patientControl unless a plan is still loading. handled is never set, so WPF
        /// still processes every message, including this one.
        /// </summary>
        private IntPtr AttachmentsDisplay(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 74)
            {
                CopyDataStruct sendParm = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                Helper.PatientID_Web = Convert.ToInt32(sendParm.lpData);
                // While a plan is loading, the request is answered with a message box instead of
                // starting a second load. Helper.PatientID_Web has already been overwritten by
                // then.
                if (VM.IsPlanOnloading)
                {
                    Helper.MessageBox(R_0xa13f18.MLtfBL1f6D(8802));
                }
                else
                {
                    patientControl.OpenPatientModel();
                }
            }
            return hwnd;
        }

        /// <summary>
        /// First tick (Tick 0): maximizes the window and sets Tick to 1. Second tick: resets Tick
        /// to 0, stops the timer, clears Topmost and restores full opacity and visibility. Calling
        /// Ticker.Start again therefore repeats the same two-step sequence.
        /// </summary>
        private void Ticker_Tick(object sender, EventArgs e)
        {
            if (Tick > 0)
            {
                Tick = 0;
                Ticker.Stop();
                this.Topmost = false;
                this.Opacity = 1;
                this.Visibility = Visibility.Visible;
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
                Tick++;
            }
        }

        /// <summary>
        /// Public entry point that refreshes attachments on the active viewport layout of
        /// VM.WorkAreaVM.DentureEditorVM.
        /// </summary>
        public void RefreshAttachment()
        {
            VM.WorkAreaVM.DentureEditorVM.RefreshAttachment(VM.WorkAreaVM.DentureEditorVM.ActiveViewportLayout);
        }

        /// <summary>
        /// Runs when the XAML load completes inside InitializeComponent, after VM has been set. A
        /// startup plan path that is not rooted is resolved against GlobalManager.PlanDirectory.
        /// For example, "case1.xml" becomes Path.Combine(PlanDirectory, "case1.xml"), while a
        /// rooted path is used as given. A null path opens nothing.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            string filePath = ((App)Application.Current).StartupPlanPath;

            if (filePath != null)
            {
                filePath = ((System.IO.Path.IsPathRooted(filePath)) ? filePath : System.IO.Path.Combine(GlobalManager.PlanDirectory, filePath));
                VM.OpenPlan(filePath);
            }
        }

        /// <summary>
        /// Logs each message at its rank and shows it to the user. Info and Warning are logged with
        /// Description and Content and both use the Information icon. Error is logged with the
        /// message's full ToString and uses the Error icon. A rank without a case is neither logged
        /// nor shown.
        /// </summary>
        private void LS_MessageOutput(object sender, MessageOutputEventArgs e)
        {
            Message message = e.Message;
            MessageRank rank = message.Rank;
            switch (rank)
            {
                case MessageRank.Info:
                    {
                        GlobalManager.LS.LogInfo(message.Description, message.Content);
                        Helper.MessageBox(message.ToString(), Common.MessageBoxButton.OK, Common.MessageBoxImage.Information);
                        break;
                    }
                case MessageRank.Warning:
                    {
                        GlobalManager.LS.LogWarning(message.Description, message.Content);
                        Helper.MessageBox(message.ToString(), Common.MessageBoxButton.OK, Common.MessageBoxImage.Information);
                        break;
                    }
                case MessageRank.Error:
                    {
                        GlobalManager.LS.LogError(message.ToString());
                        Helper.MessageBox(message.ToString(), Common.MessageBoxButton.OK, Common.MessageBoxImage.Error);
                        break;
                    }
            }
        }

        private static void OnWindowStateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = sender as MainWindow;
        }

        /// <summary>
        /// The open command is available as soon as a view model exists, even with no plan loaded.
        /// </summary>
        private void CanExecute_New(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null);
        }

        /// <summary>
        /// Shows an open dialog owned by this window, using a resource-defined filter. Only a true
        /// result (OK) loads the chosen file through VM.OpenPlan; false or null does nothing.
        /// </summary>
        private void Executed_New(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Properties.Rs.GetStringValue(R_0xa13f18.MLtfBL1f6D(8838));
                bool? result = ofd.ShowDialog(Window.GetWindow(this));
                if (result == true)
                {
                    VM.OpenPlan(ofd.FileName);
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Save is available only when a plan is loaded, so Executed_Save never serializes a null
        /// Plan.
        /// </summary>
        private void CanExecute_Save(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.Plan != null);
        }

        /// <summary>
        /// Writes VM.Plan as XML to the chosen path through SerializationHelper. It uses the same
        /// resource filter as the open dialog, so the saved file can be chosen again in
        /// Executed_New.
        /// </summary>
        private void Executed_Save(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = Properties.Rs.GetStringValue(R_0xa13f18.MLtfBL1f6D(8838));
                bool? result = sfd.ShowDialog(Window.GetWindow(this));
                if (result == true)
                {
                    SerializationHelper.XmlSerialize(sfd.FileName, VM.Plan);
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Each camera-view command (anterior, upper, lower, maxil, mand, right, left) uses this
        /// same enabling rule: a view model with a denture viewer.
        /// </summary>
        private void CanExecute_Anterior(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        /// <summary>
        /// Shared pattern for the view commands. In Dual mode the view is applied to layouts 0 and
        /// 1 of AllViewportLayouts, so that list must hold at least two entries. Single, Occlusal
        /// and Composite call the overload that takes no layout, and any other GalleryViewMode
        /// leaves the camera unchanged.
        /// </summary>
        private void Executed_Anterior(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewAnter(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewAnter(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        VM.DentureViewerVM.ViewAnter();
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Upper(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        private void Executed_Upper(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewUpper(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewUpper(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        // Outside Dual mode the flag passed is the inverse of
                        // DentureCompositeEditorVM.IsOnlyUpper. For example, IsOnlyUpper true
                        // calls ViewUpper(false).
                        VM.DentureViewerVM.ViewUpper(!VM.DentureCompositeEditorVM.IsOnlyUpper);
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Lower(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        private void Executed_Lower(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewLower(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewLower(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        // Same inversion as the upper view: IsOnlyLower true calls
                        // ViewLower(false).
                        VM.DentureViewerVM.ViewLower(!VM.DentureCompositeEditorVM.IsOnlyLower);
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Maxil(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        /// <summary>
        /// Maxillary-named view. It follows the Dual and single-layout pattern of
        /// Executed_Anterior.
        /// </summary>
        private void Executed_Maxil(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewMaxil(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewMaxil(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        VM.DentureViewerVM.ViewMaxil();
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Mand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        /// <summary>
        /// Mandibular-named view. It follows the same dispatch on GalleryViewMode.
        /// </summary>
        private void Executed_Mand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewMand(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewMand(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        VM.DentureViewerVM.ViewMand();
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Right(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        /// <summary>
        /// Right view. Dual mode updates both layouts, and the other listed modes use the overload
        /// that takes no layout.
        /// </summary>
        private void Executed_Right(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewRight(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewRight(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        VM.DentureViewerVM.ViewRight();
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecute_Left(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (VM != null && VM.DentureViewerVM != null);
        }

        /// <summary>
        /// Left view. It follows the same dispatch as the right view.
        /// </summary>
        private void Executed_Left(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                switch (VM.WorkAreaVM.GalleryViewMode)
                {
                    case GalleryViewMode.Dual:
                        VM.DentureViewerVM.ViewLeft(VM.DentureViewerVM.AllViewportLayouts[0]);
                        VM.DentureViewerVM.ViewLeft(VM.DentureViewerVM.AllViewportLayouts[1]);
                        break;
                    case GalleryViewMode.Single:
                    case GalleryViewMode.Occlusal:
                    case GalleryViewMode.Composite:
                        VM.DentureViewerVM.ViewLeft();
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Window-wide key handler. F10 forces a blocking collection of every GC generation and
        /// waits for pending finalizers. F12 asks CommandManager to re-run all CanExecute handlers
        /// so command-bound buttons update immediately. Other keys pass through untouched.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case Key.F10:
                        int maxGeneration = System.GC.MaxGeneration;
                        System.GC.Collect(maxGeneration, GCCollectionMode.Forced);
                        System.GC.WaitForPendingFinalizers();
                        break;
                    case Key.F12:
                        CommandManager.InvalidateRequerySuggested();
                        break;
                    default:
                        break;
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Refreshes the play bar's stage on every resize, but only when a plan with at least one
        /// step is loaded. With no plan, or with empty or null Steps, nothing happens.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (VM != null && VM.Plan != null && VM.Plan.Steps != null && VM.Plan.Steps.Count > 0)
            {
                VM.PlayBarVM.RefreshStage();
            }
        }

        /// <summary>
        /// The clicked button's DataContext is a tool-window tuple. Removing and re-adding it moves
        /// it to the end of VM.ToolWindows: for example, [A, B, C] becomes [B, C, A] after clicking
        /// A. If the tuple was not in the list, Add still appends it. The window is then shown.
        /// </summary>
        private void tool_window_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tuple<string, ToolWindowWrapper> window = (e.OriginalSource as Button).DataContext as Tuple<string, ToolWindowWrapper>;
                VM.ToolWindows.Remove(window);
                VM.ToolWindows.Add(window);
                window.Item2.Show();
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Closes the tool window first, then drops its tuple from VM.ToolWindows so it no longer
        /// appears in the list.
        /// </summary>
        private void tool_windowClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tuple<string, ToolWindowWrapper> window = (e.OriginalSource as Button).DataContext as Tuple<string, ToolWindowWrapper>;
                window.Item2.Close();
                VM.ToolWindows.Remove(window);
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Drags the window while the left button is held over the title bar. Errors are reported
        /// through GlobalManager.MM.OutputError instead of Helper.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// A double click (ClickCount 2 or more) toggles between Maximized and Normal. A minimized
        /// window is left as it is.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount >= 2)
                {
                    if (this.WindowState == WindowState.Maximized)
                    {
                        SystemCommands.RestoreWindow(this);
                    }
                    else if (this.WindowState == WindowState.Normal)
                    {
                        SystemCommands.MaximizeWindow(this);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same maximize/restore toggle as TitleBar_MouseDown, raised by PatientControl's
        /// double-click event.
        /// </summary>
        private void patientControl_OnDoubleClick(MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount >= 2)
                {
                    if (this.WindowState == WindowState.Maximized)
                    {
                        SystemCommands.RestoreWindow(this);
                    }
                    else if (this.WindowState == WindowState.Normal)
                    {
                        SystemCommands.MaximizeWindow(this);
                    }
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Lets the patient control drag the window with the left button, mirroring
        /// TitleBar_MouseMove.
        /// </summary>
        private void patientControl_OnDragMove(MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Loads the selected patient. It starts a storyboard looked up by key, if found, refreshes
        /// the title-bar patient details and the toolbar's approve value, and then either just
        /// updates Helper.PatientInfo for the patient already open (same id) or clears the editor
        /// state and opens the new plan.
        /// </summary>
        private void patientControl_OnOpenFile(string filepath, Common.PatientListInfo listinfo)
        {
            try
            {
                Storyboard marginStory = this.TryFindResource(R_0xa13f18.MLtfBL1f6D(8878)) as Storyboard;
                if (marginStory != null)
                {
                    marginStory.Begin();
                }

                RefreshPatientInformatiom(listinfo.id);
                // Reaches the toolbar through Helper.GetMainWindow() and sets its approve value
                // from the status Helper computes for this list entry.
                Helper.GetMainWindow().toolBar.SetApproveValue(Helper.PatientStatus(listinfo));

                // Reopening the same patient id only replaces the stored list info. The loaded
                // plan, steps and viewport contents are kept.
                if (Helper.PatientInfo != null && listinfo.id == Helper.PatientInfo.id) //重复加载
                {
                    Helper.PatientInfo = listinfo;
                }
                else
                {
                    Helper.PatientInfo = listinfo;
                    // For a different patient, the real-tooth flag, 3D controls and open-step
                    // state are reset before loading.
                    Helper.IsRealTooth = false;

                    VM.DentureCompositeEditorVM.Is3DControlsOn = false;
                    VM.PlayBarVM.IsOpenStepOn = false;

                    // Clears the inserted steps and the active layout's blocks and box so nothing
                    // from the previous patient stays on screen when OpenPlan loads the new file.
                    VM.AllInsertSteps.Clear();
                    VM.DentureViewerVM.ActiveViewportLayout.Blocks.Clear();
                    VM.DentureViewerVM.ActiveViewportLayout.ClearBox();

                    VM.OpenPlan(filepath);
                }
            }
            catch (WebException)
            {
                // Any WebException during the load shows a fixed resource message. It is not
                // logged and does not break into the debugger.
                Helper.MessageBox(Properties.Rs.GetStringValue(R_0xa13f18.MLtfBL1f6D(8904)));
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs when the title bar starts its storyboard. It closes every open tool window through
        /// its own close-button handler (called with null arguments), pauses playback if it is
        /// running, and then starts a storyboard looked up by key, if found.
        /// </summary>
        private void titleBar_OnStoryboardBegin()
        {
            try
            {
                for (int i = 0; i < VM.ToolWindows.Count; i++)
                {
                    if (VM.ToolWindows[i].Item2 != null)
                    {
                        VM.ToolWindows[i].Item2.btnClose_Click(null, null);
                    }
                }

                // PlayOrPause toggles, so it is called only while playing; otherwise playback
                // would start.
                if (VM.PlayBarVM.IsPlaying)
                {
                    VM.PlayBarVM.PlayOrPause();
                }

                Storyboard marginStory = this.TryFindResource(R_0xa13f18.MLtfBL1f6D(8946)) as Storyboard;
                if (marginStory != null)
                {
                    marginStory.Begin();
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Ids of 0 or below are ignored and the current title-bar information is kept. Otherwise
        /// the patient details are fetched through DAL and placed on the title-bar view model.
        /// </summary>
        public void RefreshPatientInformatiom(int patientid)
        {
            if (patientid <= 0)
                return;
            VM.TitleBarVM.PatientInformatiom = DAL.GetPatientInfoByPatientId(patientid);
        }

        /// <summary>
        /// Unlocks the given DentureControl with the stored license string, then builds an Eyeshot
        /// STL writer over that control's contents and runs it with DoWork to write the file at
        /// path.
        /// </summary>
        private void CollisionCheckExportModelFile(string path, cyleLio.Windows.Controls.DentureControl control)
        {
            control.Unlock(Helper.Licensed);
            devDept.Eyeshot.Translators.WriteSTL writeSTL = new devDept.Eyeshot.Translators.WriteSTL(control, path, false, false);
            writeSTL.DoWork();
        }

        /// <summary>
        /// The colour command is always enabled.
        /// </summary>
        private void CanExecute_Color(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Color_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// 取个模型颜色
        /// </summary>
        /// <param name="viewLayout"></param>
        /// <param name="crowns"></param>
        private void CrownColor(ViewportLayout viewLayout, ICollection<ToothBlockReference> crowns)
        {
            // For each crown whose BlockName does not contain Helper.EntityDataSuper, builds a
            // Mesh from copies of the referenced tooth's vertex and triangle arrays. It tags the
            // mesh's EntityData with a marker string so CrownColorRemove can find it later. All
            // meshes are added in one AddRange call, followed by a single Invalidate to redraw.
            List<Mesh> meshs = new List<Mesh>();
            foreach (Entity crown in crowns)
            {
                if (!(crown as ToothBlockReference).BlockName.Contains(Helper.EntityDataSuper))
                {
                    ToothBase tooth = (crown as ToothBlockReference).EntityRefed;
                    Mesh m = new Mesh(tooth.Vertices.Clone() as Point3D[], tooth.Triangles.Clone() as IndexTriangle[])
                    {
                        ColorMethod = colorMethodType.byLayer, Color = System.Drawing.Color.DarkOrange, EntityData = R_0xa13f18.MLtfBL1f6D(8972)
                    };
                    if (tooth != null)
                    {
                        meshs.Add(m);
                    }
                }
            }
            viewLayout.Entities.AddRange(meshs);
            viewLayout.Invalidate();
        }

        /// <summary>
        /// Removes every Mesh whose EntityData string equals the CrownColor marker. After a removal
        /// the later entities shift down one index, so i is decremented to recheck the same slot.
        /// For example, with markers at 3 and 4, removing 3 moves the next one to 3, and the loop
        /// checks 3 again. This method does not call Invalidate.
        /// </summary>
        private void CrownColorRemove(ViewportLayout viewLayout)
        {
            for (int i = 0; i < viewLayout.Entities.Count; ++i)
            {
                Entity entity = viewLayout.Entities[i];
                if (entity is Mesh)
                {
                    if (entity.EntityData is string)
                    {
                        if ((entity.EntityData as string).Equals(R_0xa13f18.MLtfBL1f6D(8972)))
                        {
                            viewLayout.Entities.Remove(entity);
                            --i;
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds three small spheres (radius 1) per crown, at its facial-axis, distal and mesial
        /// points. Each sphere is created at the origin and then translated by the vector from
        /// Origin to the target point. All three carry the same EntityData marker so
        /// CrownSafeAreaPointRemove can clear them together.
        /// </summary>
        private void CrownSafeAreaPoint(ViewportLayout viewLayout, ICollection<ToothBlockReference> crowns)
        {
            foreach (ToothBlockReference crown in crowns)
            {
                Point3D axisP = crown.FacialAxisPoint;
                Mesh mesh1 = Mesh.CreateSphere(1, 5, 10);
                mesh1.EntityData = R_0xa13f18.MLtfBL1f6D(8984);
                mesh1.ColorMethod = colorMethodType.byLayer;
                mesh1.Color = System.Drawing.Color.DarkViolet;
                mesh1.TransformBy(new Translation(new Vector3D(Point3D.Origin, axisP)));

                Point3D distalP = crown.DistalPoint;
                Mesh mesh2 = Mesh.CreateSphere(1, 5, 10);
                mesh2.EntityData = R_0xa13f18.MLtfBL1f6D(8984);
                mesh2.ColorMethod = colorMethodType.byLayer;
                mesh2.Color = System.Drawing.Color.DodgerBlue;
                mesh2.TransformBy(new Translation(new Vector3D(Point3D.Origin, distalP)));

                Point3D mesialP = crown.MesialPoint;
                Mesh mesh3 = Mesh.CreateSphere(1, 5, 10);
                mesh3.EntityData = R_0xa13f18.MLtfBL1f6D(8984);
                mesh3.ColorMethod = colorMethodType.byLayer;
                mesh3.Color = System.Drawing.Color.DarkMagenta;
                mesh3.TransformBy(new Translation(new Vector3D(Point3D.Origin, mesialP)));

                viewLayout.Entities.Add(mesh1);
                viewLayout.Entities.Add(mesh2);
                viewLayout.Entities.Add(mesh3);
            }
        }

        /// <summary>
        /// Removes every Mesh tagged with the safe-area marker. It uses the same
        /// decrement-after-remove scan as CrownColorRemove and likewise does not invalidate.
        /// </summary>
        private void CrownSafeAreaPointRemove(ViewportLayout viewLayout)
        {
            for (int i = 0; i < viewLayout.Entities.Count; ++i)
            {
                Entity entity = viewLayout.Entities[i];
                if (entity is Mesh)
                {
                    if (entity.EntityData is string)
                    {
                        if ((entity.EntityData as string).Equals(R_0xa13f18.MLtfBL1f6D(8984)))
                        {
                            viewLayout.Entities.Remove(entity);
                            --i;
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws each crown's tooth axis in world space. New Point3D and Vector3D values are built
        /// from the stored components so the in-place TransformBy calls move only these copies and
        /// never the crown's own ToothAxix. Origin and all three axes are transformed by the
        /// crown's Transformation before being drawn with ShowAxis(viewLayout, 5).
        /// </summary>
        private void CrownAxis(ViewportLayout viewLayout, ICollection<ToothBlockReference> crowns)
        {
            foreach (ToothBlockReference crown in crowns)
            {
                TeethAxis teethAxis = new TeethAxis(new Point3D(crown.ToothAxix.OriginalPoint.X, crown.ToothAxix.OriginalPoint.Y, crown.ToothAxix.OriginalPoint.Z),
                    new Vector3D(crown.ToothAxix.AxisX.X, crown.ToothAxix.AxisX.Y, crown.ToothAxix.AxisX.Z),
                    new Vector3D(crown.ToothAxix.AxisY.X, crown.ToothAxix.AxisY.Y, crown.ToothAxix.AxisY.Z),
                    new Vector3D(crown.ToothAxix.AxisZ.X, crown.ToothAxix.AxisZ.Y, crown.ToothAxix.AxisZ.Z)
                    );

                Transformation t = crown.Transformation;
                teethAxis.OriginalPoint.TransformBy(t);
                teethAxis.AxisX.TransformBy(t);
                teethAxis.AxisY.TransformBy(t);
                teethAxis.AxisZ.TransformBy(t);

                Axis axis = new Axis(teethAxis.OriginalPoint, teethAxis.AxisX, teethAxis.AxisY, teethAxis.AxisZ);
                axis.ShowAxis(viewLayout, 5);
            }
        }

        /// <summary>
        /// For each crown, builds an Axis from its Position and its buccal, distal and extrusion
        /// vectors, and asks that Axis to remove itself from the layout.
        /// </summary>
        private void CrownAxisRemove(ViewportLayout viewLayout, ICollection<ToothBlockReference> crowns)
        {
            foreach (ToothBlockReference crown in crowns)
            {
                Axis axis = new Axis(crown.Position, crown.BuccalVectorAxisX, crown.DistalVectorAxisY, crown.ExtrusionVectorAxisZ);
                axis.RemoveAxis(viewLayout);
            }
        }
    }
}
