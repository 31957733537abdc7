/*
 * Runs the login screen: on load it checks for a client update, restores the saved user name,
 * password and account list, and may log in on its own. Pressing the login button or Enter only
 * starts the "Appear" storyboard; the real checks and the server call happen in
 * LoginStoryboard_Completed once that animation ends. Pwd is never bound to the password box: it
 * is copied from txt_Password when the box loses focus, when a saved account is picked, or from
 * App.SwitchUser, and validation reads only Pwd. A successful login saves the settings, rewrites
 * the account file through GlobalManager.SaveAccounts, hides this window and makes a new
 * MainWindow the application's main window.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using cyleLio.Common;
using cymeTo.Core.Model;
using System.Windows.Media.Animation;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Configuration;
using System.Text.RegularExpressions;
using cyleLio.Model;
using SystemCommands = System.Windows.SystemCommands;

namespace cyleLio
{
    public partial class LoginWindow : Window
    { 
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName 
        { 
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string, and every change runs UserNameChanged, which may rewrite
        /// the value it was given.
        /// </summary>
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(LoginWindow), new PropertyMetadata(string.Empty, UserNameChanged));
        /// <summary>
        /// Removes every character outside letters, digits, underscore and hyphen, writes the
        /// result back, then fills the password box with the stored password only when the name
        /// equals the stored user name, and clears it otherwise.
        /// </summary>
        public static void UserNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            LoginWindow win = d as LoginWindow;

            //过滤输入显示的内容
            Regex reg = new Regex(@"(^[A-Za-z0-9_-]+$)"); //正则表达式
            string s = args.NewValue.ToString();
            if (!reg.IsMatch(s))
            {
                // Replace removes every copy of the bad character at once, and i-- makes the loop
                // check the same index again. For example, "a!b!" becomes "ab" at i=1, i drops to
                // 0 and then steps to 1, which is 'b', and the loop ends.
                for (int i = 0; i < s.Length; i++)
                {
                    string character = s.Substring(i, 1);
                    if (!reg.IsMatch(character))//正则判断哪些内容不能输入显示
                    {
                        s = s.Replace(character, "");//把不能输入的内容换成""显示在文本框.这样就阻止了用户在文本框输入的内容显示
                        i--;
                    }
                }
            }
            // When nothing was stripped this sets the same value and the callback is not raised
            // again; when something was stripped it runs once more with the filtered string, which
            // passes the pattern and is left as it is.
            win.UserName = s;

            // Compares the filtered name with the UserName entry in the config through
            // Helper.ReadXml. The comparison is exact, so "Amy" and "amy" are different names
            // here.
            if (s.Equals(cyleLio.Common.Helper.ReadXml(cyleLio.Common.ConfigNode.UserName.ToString())))
                win.txt_Password.Password = cyleLio.Common.Helper.ReadXml(cyleLio.Common.ConfigNode.Password.ToString());
            else
                win.txt_Password.Password = "";
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd
        {
            get { return (string)GetValue(PwdProperty); }
            set { SetValue(PwdProperty, value); }
        }
        /// <summary>
        /// Starts as null; it only gets a value when the password is copied into it from the box or
        /// from a saved account.
        /// </summary>
        public static readonly DependencyProperty PwdProperty = DependencyProperty.Register("Pwd", typeof(string), typeof(LoginWindow), new PropertyMetadata(null));
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool IsRemember
        {
            get { return (bool)GetValue(IsRememberProperty); }
            set { SetValue(IsRememberProperty, value); }
        }
        public static readonly DependencyProperty IsRememberProperty = DependencyProperty.Register("IsRemember", typeof(bool), typeof(LoginWindow), new PropertyMetadata(false));
        /// <summary>
        /// 账号列表
        /// </summary>
        public List<LoginAccount> Accounts
        {
            get { return (List<LoginAccount>)GetValue(AccountsProperty); }
            set { SetValue(AccountsProperty, value); }
        }
        /// <summary>
        /// The default list object is kept in the property metadata, so every window that never
        /// assigns Accounts reads that same instance.
        /// </summary>
        public static readonly DependencyProperty AccountsProperty = DependencyProperty.Register("Accounts", typeof(List<LoginAccount>), typeof(LoginWindow), new PropertyMetadata(new List<LoginAccount>()));

        /// <summary>
        /// 遮罩层显示状态
        /// </summary>
        public Visibility MaskVisible
        {
            get { return (Visibility)GetValue(MaskVisibleProperty); }
            set { SetValue(MaskVisibleProperty, value); }
        }
        /// <summary>
        /// Collapsed until an update download starts in CheckUpdate, which shows it while the
        /// download runs and hides it again when the worker completes.
        /// </summary>
        public static readonly DependencyProperty MaskVisibleProperty = DependencyProperty.Register("MaskVisible", typeof(Visibility), typeof(LoginWindow), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// 百分比
        /// </summary>
        public int ProgressPercent
        {
            get { return (int)GetValue(ProgressPercentProperty); }
            set { SetValue(ProgressPercentProperty, value); }
        }
        /// <summary>
        /// Set from the download's progress events, from 0 to 100, while the update mask is shown.
        /// </summary>
        public static readonly DependencyProperty ProgressPercentProperty = DependencyProperty.Register("ProgressPercent", typeof(int), typeof(LoginWindow), new PropertyMetadata(0));

        public LoginWindow()
        {
            try
            {
                InitializeComponent();


                this.Closing += new System.ComponentModel.CancelEventHandler(Login_Closing);
                // The "Style1" theme uses the dark logo; the same theme check picks the dark
                // splash image after a successful login.
                this.Icon = Helper.Themes.Equals("Style1") ? new BitmapImage(new Uri("Images/LogoDark.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("Images/Logo.png", UriKind.RelativeOrAbsolute));
                // The startup work waits for Loaded, because it focuses and reads controls that
                // must exist first.
                this.Loaded += Login_Loaded;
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

        /// <summary>
        /// Binds the window's system commands to the handlers below. Maximize and restore share the
        /// same CanResize check, and minimize has its own.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, SysCommandClose));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, SysCommandMaximize, SysCommandCanResize));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, SysCommandMinimize, SysCommandCanMinimize));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, SysCommandRestore, SysCommandCanResize));
        }

        /// <summary>
        /// The order matters. CheckUpdate runs first and may start a download that later ends the
        /// process, then ReadSetting fills the name, the password box, the remember flag and the
        /// account list before focus and the auto-login checks read them.
        /// </summary>
        void Login_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckUpdate();
                ReadSetting();


                this.txt_UserName.Focus();
                // Puts the caret after the restored user name.
                this.txt_UserName.SelectionStart = this.UserName.Length;

                cyleLio.Common.Helper.UploadLog();


                // With a positive PatientID_Web, login starts by itself when a name, a password in
                // the box and the remember flag are all present.
                if (Helper.PatientID_Web > 0)
                {
                    if (!string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.txt_Password.Password) && this.IsRemember)
                    { 
                        BtnLogin_Click(null, null);
                    }
                }


                // After a logout the switched user's name is restored, and its password is used to
                // log in again at once when one is stored.
                if (App.IsLogout)
                {
                    this.UserName = App.SwitchUser.log_name;
                    if (App.SwitchUser != null || this.IsRemember)
                    {
                        this.Pwd = App.SwitchUser.pwd;
                    }

                    if (App.SwitchUser != null && !string.IsNullOrEmpty(this.Pwd))
                    {
                        BtnLogin_Click(null, null);
                    }
                }

                this.popupUser.IsOpen = true;
                this.popupUser.IsOpen = false;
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

        /// <summary>
        /// 登录
        /// </summary>

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Starts the animations only. Removing the Completed handler before adding it keeps a
            // single subscription, so repeated clicks or Enter presses run the login once per
            // animation.
            try
            {
                Storyboard checkBtnVisibility = this.FindResource("CheckBtnVisibility") as Storyboard;
                Storyboard appear = this.FindResource("Appear") as Storyboard;
                appear.Completed -= new EventHandler(LoginStoryboard_Completed);
                appear.Completed += new EventHandler(LoginStoryboard_Completed);
                checkBtnVisibility.Begin();
                appear.Begin();

                // Clearing this flag stops Login_Loaded's logout branch from treating a later load
                // as a return from logout.
                App.IsLogout = false;
            }
            catch (TimeoutException)
            {
                Helper.MessageBox("网络异常，请检查网络设置是否正确");
                return;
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

        /// <summary>
        /// 取消登录
        /// </summary>
        private void BtnCancelLogin_Click(object sender, RoutedEventArgs e)
        {
            (this.FindResource("Disappear") as Storyboard).Begin();
            // The Completed handler is removed before Stop, so a cancelled animation never reaches
            // the login checks.
            Storyboard appear = this.FindResource("Appear") as Storyboard;
            appear.Completed -= new EventHandler(LoginStoryboard_Completed);
            appear.Stop();
        }

        /// <summary>
        /// 登录动画结束后校验并登录
        /// </summary>
        private void LoginStoryboard_Completed(object sender, EventArgs e)
        {
            // The checks run in this order: name present, password present, at least 6 characters,
            // and only letters, digits and underscore. Each failure cancels the animation and
            // moves focus back to the field at fault.
            if (string.IsNullOrEmpty(UserName))
            {
                Helper.MessageBox(Properties.Rs.GetStringValue("请输入用户名"));
                BtnCancelLogin_Click(null, null);
                txt_UserName.Focus();
                return;
            }

            if (string.IsNullOrEmpty(Pwd))
            {
                Helper.MessageBox(Properties.Rs.GetStringValue("请输入密码"));
                BtnCancelLogin_Click(null, null);
                txt_Password.Focus();
                return;
            }

            // For example, a 5-character password shows the message with 5 filled into the
            // placeholder.
            if (Pwd.Length < 6)
            {
                Helper.MessageBox(string.Format(Properties.Rs.GetStringValue("密码长度不能少于6位，当前为{0}位"), Pwd.Length), cyleLio.Common.MessageBoxButton.OK);
                BtnCancelLogin_Click(null, null);
                txt_Password.Focus();
                txt_Password.SelectAll();
                return;
            }

            // Unlike the user name filter, a hyphen is not allowed here.
            if (!Regex.IsMatch(Pwd, @"^[A-Za-z0-9_]+$"))
            {
                Helper.MessageBox(Properties.Rs.GetStringValue("密码格式不正确"));
                BtnCancelLogin_Click(null, null);
                txt_Password.Focus();
                txt_Password.SelectAll();
                return;
            }

            // The local connection check runs before DAL.Login is called, and a failure returns at
            // once with a message.
            if (!cyleLio.Common.DAL.LocalConnectionStatus())
            {
                Helper.MessageBox(Properties.Rs.GetStringValue("请求服務器失敗，請聯系客服人員"));
                return;
            }

            try
            {
                // Result codes: 1 is a server failure, 0 is success, -1 means a wrong name or
                // password, and any other code is a general failure whose msg goes to the log.
                Result result = cyleLio.Common.DAL.Login(UserName, Pwd);
                if (result.code == 1)
                {
                    Helper.MessageBox(Properties.Rs.GetStringValue("请求服務器失敗，請聯系客服人員"));
                    BtnCancelLogin_Click(null, null);
                    return;
                }

                if (result.code == 0)
                {
                    // On success the steps run in this order: minimize, save the settings, parse
                    // the login info only if none is set yet, show the themed splash, hide this
                    // window, then show MainWindow and make it Application.MainWindow.
                    this.WindowState = WindowState.Minimized;
                    SaveSetting();
                    if (cyleLio.Common.DAL.CurrentInfo == null)
                    {
                        cyleLio.Common.DAL.CurrentInfo = JsonConvert.DeserializeObject<CurrentLoginInfo>(result.data.ToString());
                    }

                    if (Helper.Themes.Equals("Style1"))
                    {
                        SplashScreenHelper.ShowSplashScreen("Images/SplashDark.png");
                    }
                    else
                    {
                        SplashScreenHelper.ShowSplashScreen("Images/Splash.png");
                    }

                    this.Hide();
                    MainWindow win = new MainWindow();
                    win.Show();
                    Application.Current.MainWindow = win;
                }
                else if (result.code == -1)
                {
                    Helper.MessageBox(Properties.Rs.GetStringValue("用户名或密码错误"));
                    BtnCancelLogin_Click(null, null);
                }
                else
                {
                    Helper.MessageBox(Properties.Rs.GetStringValue("登录失败"));
                    BtnCancelLogin_Click(null, null);
                    Helper.Log("Login", result.msg);
                }
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void tbTest_Click(object sender, MouseButtonEventArgs e)
        {
            Helper.MessageBox(Properties.Rs.GetStringValue("如果忘記密碼，請聯絡管理員，然後通過網站重置密碼。"));
        }

        /// <summary>
        /// This is where a typed password reaches Pwd: it is copied when the password box loses
        /// focus.
        /// </summary>
        private void PwdOU_BoxFoucs(object sender, RoutedEventArgs e)
        {
            Pwd = txt_Password.Password;
        }

        /// <summary>
        /// 登录成功保存设置
        /// </summary>
        private void SaveSetting()
        {
            // The password is written to the config only when remember is on; otherwise an empty
            // string is stored. The login time is kept in the "yyyy-MM-dd HH:mm:ss" format.
            Helper.WriteXml(ConfigNode.UserName.ToString(), UserName);
            Helper.WriteXml(ConfigNode.Password.ToString(), IsRemember ? Pwd : string.Empty);
            Helper.WriteXml(ConfigNode.Remember.ToString(), IsRemember.ToString());

            LoginAccount account = new LoginAccount();
            account.log_name = this.UserName;
            account.pwd = Pwd;
            cyleLio.Common.Helper.LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SaveAccounts(account);
        }

        /// <summary>
        /// Drops the password from the account unless remember is on, makes it the current account,
        /// and adds it to the saved list.
        /// </summary>
        private void SaveAccounts(LoginAccount account)
        {
            if (!IsRemember)
            {
                account.pwd = null;//登录成功且未勾选记住密码，保存账号不保存密码
            }

            GlobalManager.CurrentAccount = account;//更新当前账号

            if (GlobalManager.SaveAccounts == null)
            {
                GlobalManager.SaveAccounts = new List<LoginAccount>();
            }
            // Any entry with the same log_name (exact case) is removed first, so the list holds
            // one entry per name, and the account just used is moved to the end.
            if (GlobalManager.SaveAccounts.Exists(item => item.log_name == account.log_name))
            { 
                GlobalManager.SaveAccounts.RemoveAll(item => item.log_name == account.log_name);
            }
            GlobalManager.SaveAccounts.Add(account);

            // Only the entries whose name matches the current UserName are marked selected, which
            // sets the highlighted row in the account list.
            GlobalManager.SaveAccounts.ForEach(item => item.selected = item.log_name == this.UserName);
            Accounts = GlobalManager.SaveAccounts;

            // The whole list is written with BinaryFormatter to the file that CheckLoginAccount
            // reads on the next start.
            using (FileStream fs = new FileStream(GlobalManager.SaveAccountsDirName, FileMode.OpenOrCreate))
            {
                new BinaryFormatter().Serialize(fs, GlobalManager.SaveAccounts);
            }
        }

        /// <summary>
        /// Loads the saved accounts. An empty or new file returns early and leaves
        /// GlobalManager.SaveAccounts as it was, and a stream whose root is not a
        /// List&lt;LoginAccount&gt; becomes null through the as cast.
        /// </summary>
        private void CheckLoginAccount()
        {
            using (FileStream fs = new FileStream(GlobalManager.SaveAccountsDirName, FileMode.OpenOrCreate))
            {
                if (fs.Length == 0) return;

                GlobalManager.SaveAccounts = new BinaryFormatter() { Binder = new LoginAccountBinder() }.Deserialize(fs) as List<LoginAccount>;
            }

            // A null list is passed on to Accounts as null, and no entries are removed as
            // duplicates.
            if (GlobalManager.SaveAccounts == null)
            {
                Accounts = GlobalManager.SaveAccounts;
                return;
            }

            List<LoginAccount> distinctAccounts = new List<LoginAccount>();
            GlobalManager.SaveAccounts.ForEach(item =>
            {
                var account = item;
                // Duplicates are found ignoring case and the first one wins, so "Amy" followed by
                // "amy" keeps only "Amy". The selected flag, however, is set on every entry,
                // including the dropped ones, by an exact comparison.
                if (distinctAccounts.FirstOrDefault(tempItem => string.Compare(tempItem.log_name, account.log_name, true) == 0) == null)
                {
                    distinctAccounts.Add(account);
                }
                account.selected = account.log_name == UserName;
            });
            GlobalManager.SaveAccounts = new List<LoginAccount>(distinctAccounts);
            Accounts = GlobalManager.SaveAccounts;
        }

        /// <summary>
        /// 只允许还原账号列表的类型
        /// </summary>
        private sealed class LoginAccountBinder : SerializationBinder
        {
            /// <summary>
            /// Every type named in the stream passes through here. Only List&lt;LoginAccount&gt; or
            /// types from LoginAccount's own assembly are returned; an unknown name (GetType
            /// returns null) or any other type throws, which stops Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && (type == typeof(List<LoginAccount>) || type.Assembly == typeof(LoginAccount).Assembly))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }

        /// <summary>
        /// 读取设置
        /// </summary>
        private void ReadSetting()
        {
            // Reads the four config nodes, then sets Country from appSettings. Convert.ToInt32 of
            // a missing value gives 0.
            try
            {
                string userName;
                string pwd;
                string isRemember;
                string isShowError;

                var enumerator = ConfigNode.UserName;
                userName = Helper.ReadXml(enumerator.ToString());
                enumerator = ConfigNode.Password;
                pwd = Helper.ReadXml(enumerator.ToString());
                enumerator = ConfigNode.Remember;
                isRemember = Helper.ReadXml(enumerator.ToString());
                enumerator = ConfigNode.ShowError;
                isShowError = Helper.ReadXml(enumerator.ToString());

                Helper.Country = (Country)Convert.ToInt32(ConfigurationManager.AppSettings["Country"]);

                // A Remember value of "true" (any case) restores the name, the password box and
                // the flag. "false" restores only the name, and any other value leaves all three
                // untouched.
                if (!string.IsNullOrEmpty(isRemember) && "true".Equals(isRemember.ToLower()))
                {
                    this.UserName = userName;
                    this.txt_Password.Password = pwd;
                    this.IsRemember = true;
                }
                else if (!string.IsNullOrEmpty(isRemember) && "false".Equals(isRemember.ToLower()))
                {
                    this.UserName = userName;
                    this.IsRemember = false;
                }

                if (!string.IsNullOrEmpty(isShowError))
                {
                    // bool.Parse accepts only "true" or "false" (any case). Any other value
                    // throws, and the rethrow below passes it up to Login_Loaded's handler.
                    Helper.IsShowError = bool.Parse(isShowError);
                }
                else
                {
                    Helper.IsShowError = false;
                }

                // Runs after UserName is set, so the selected flags in the account list match the
                // restored name.
                CheckLoginAccount();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// When App.SwitchUser is set it wins over the clicked row. It is cleared at the end, so
        /// the next pick uses the clicked account.
        /// </summary>
        private void CbItem_Selected(object sender, RoutedEventArgs e)
        {
            ListBoxItem cbItem = sender as ListBoxItem;
            if (cbItem == null)
            {
                return;
            }
            cbItem.IsSelected = true;

            LoginAccount account = (cbItem.DataContext as LoginAccount);
            if (account == null)
            {
                return;
            }

            if (App.SwitchUser != null)
            {
                UserName = App.SwitchUser.log_name;
                txt_Password.Password = App.SwitchUser.pwd;
            }
            else
            {
                this.UserName = account.log_name;
                this.txt_Password.Password = account.pwd;
            }
            // Pwd is synced here because the password box was set in code, and only losing focus
            // would copy it otherwise.
            this.Pwd = txt_Password.Password;

            tbTest.IsChecked = false;
            App.SwitchUser = null;
        }


        /// <summary>
        /// 文本框键盘事件
        /// </summary>
        private void LayerInfo_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the same animated login as the button.
            if (e.Key == Key.Enter)
            {
                BtnLogin_Click(null, null);
            }
        }

        private void LayerInfo_TextInput(object sender, TextCompositionEventArgs e)
        {
        }


        private void Login_Closing(object sender, System.ComponentModel.CancelEventArgs e)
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

        private void SysCommandCanResize(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Maximize and restore are enabled only for the two resizable modes.
                e.CanExecute = (ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void SysCommandCanMinimize(object sender, CanExecuteRoutedEventArgs e)
        {
            // Minimize is allowed for every ResizeMode except NoResize, including CanMinimize.
            e.CanExecute = (ResizeMode != ResizeMode.NoResize);
        }

        private void SysCommandClose(object sender, ExecutedRoutedEventArgs e)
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

        private void SysCommandMaximize(object sender, ExecutedRoutedEventArgs e)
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

        private void SysCommandMinimize(object sender, ExecutedRoutedEventArgs e)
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


        private void SysCommandRestore(object sender, ExecutedRoutedEventArgs e)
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



        private void OnMinimize(object sender, RoutedEventArgs e)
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


        private void LayerInfo_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving the mouse with the left button held drags the window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// 注册用户
        /// </summary>
        private void BtnRegister_Click(object sender, RoutedEventArgs e)
        {
            Helper.MessageBox("注册功能暂未开放");
        }


        #region 数据库脚本

        /// <summary>
        /// 执行脚本文件
        /// </summary>
        private void RunScript(string fileDir)
        {
            // Quoting keeps a path with spaces together for cmd /c. A path that does not exist
            // does nothing.
            try
            {
                if (File.Exists(fileDir))
                {
                    string path = "\"" + fileDir + "\"";
                    Process.Start("cmd.exe", string.Format("/c {0}", path));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 生成数据库脚本并执行
        /// </summary>
        private void CreateDBFile()
        {
            try
            {
                // Any old DB.sql is deleted first, and the script is then written fresh with
                // FileMode.Create.
                string fileDir = Helper.ApplicationBasePath + "\\DB.sql";
                if (File.Exists(fileDir))
                {
                    File.Delete(fileDir);
                }

                using (FileStream fs = new FileStream(Helper.ApplicationBasePath + "\\DB.sql", FileMode.Create))
                {
                    string basePath = Helper.ApplicationBasePath.Replace("\\", "/");
                    string content = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
                        "SET NAMES utf8;\r\n",
                        "CREATE DATABASE IF NOT EXISTS facecheck;\r\n",
                        "USE facecheck;",
                        "\r\n",
                        "SOURCE ",
                        "\"" + basePath + "/Data/Tables.sql\"",
                        ";",
                        "\r\n",
                        "SET FOREIGN_KEY_CHECKS = 1;",
                        "\r\n",
                        "SOURCE ",
                        "'" + basePath + "/Data/Init.sql';");
                    // Encoding.Default is the system's default encoding, not always UTF-8, even
                    // though the script sets its names to utf8.
                    byte[] info = Encoding.Default.GetBytes(content);
                    fs.Write(info, 0, info.Length);
                    fs.Flush();
                    fs.Close();
                }

                RunScript(fileDir);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion


        #region 更新客戶端系統

        private void CheckUpdate()
        {
            try
            {
                // An id of zero or less means the server has no version to offer, and the method
                // returns without a prompt.
                cyleLio.Common.VersionCheck vc = cyleLio.Common.DAL.GetNewVersion(5);
                if (vc.id <= 0)
                {
                    return;
                }
                var dir = Helper.ApplicationBasePath + "\\Temp";


                string[] verArr = vc.version_num.Split(new char[] { '.' });
                string[] curVerArr = Helper.Version.Split(new char[] { '.' });


                // Versions are compared part by part from the left, and the first part where the
                // server's number is larger triggers the prompt. For example, server "1.2.10"
                // against current "1.2.9": parts 0 and 1 are equal, and 10 > 9 at part 2.
                for (int i = 0; i < verArr.Length; i++)
                {
                    // Parts are parsed as Int64, so "10" counts as greater than "9", which a
                    // string comparison would not give.
                    if (Convert.ToInt64(verArr[i]) > Convert.ToInt64(curVerArr[i]))
                    {
                        if (!Helper.MessageBox(Properties.Rs.GetStringValue("检测到新版本，是否立即更新？"), cyleLio.Common.MessageBoxButton.YesNo, cyleLio.Common.MessageBoxImage.Information))
                        {
                            return;
                        }

                        if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }

                        string fileName = dir + "\\Setup.exe";
                        // Any old Setup.exe in Temp is deleted so the download does not build on
                        // an earlier file.
                        if (File.Exists(fileName)) { File.Delete(fileName); }

                        BackgroundWorker worker = new BackgroundWorker();
                        // The download runs on the worker thread, and t.Wait keeps DoWork open
                        // until it finishes. Changes to the window properties are posted to the
                        // window's Dispatcher with BeginInvoke.
                        worker.DoWork += (s, e) =>
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                            {
                                this.MaskVisible = Visibility.Visible;
                            }));
                            var t = cyleLio.Common.DAL.client.DownloadFileTaskAsync(vc.address, fileName);
                            // Each progress event posts the new percentage to ProgressPercent,
                            // which the mask displays.
                            cyleLio.Common.DAL.client.DownloadProgressChanged += (d, args) =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                                {
                                    this.ProgressPercent = args.ProgressPercentage;
                                }));
                            };
                            t.Wait();
                        };
                        // This handler hides the mask. A download error is reported and the app
                        // keeps running; otherwise the installer is started and the current
                        // process is killed.
                        worker.RunWorkerCompleted += (s, e) =>
                        {
                            this.MaskVisible = Visibility.Collapsed;
                            if (e.Error != null)
                            {
                                Helper.ExceptionHandle(e.Error);
                                return;
                            }
                            Process.Start(fileName);

                            Process p = Process.GetCurrentProcess();
                            if (p != null)
                            {
                                p.Kill();
                            }
                        };
                        worker.RunWorkerAsync();
                        // Returns after one download starts, so later version parts are not
                        // compared again.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }



        #endregion
    }

}
