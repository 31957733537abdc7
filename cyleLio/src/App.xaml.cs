using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using cyleLio.Properties;
using cyleLio.Common;
using System.Windows.Threading;
using cyleLio.Model;
using System.Globalization;

namespace cyleLio
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

			// 1. 增加启动参数注册信息检查
			ParseStartupArgs(e.Args);

			// 2. 获取版本信息
			Helper.Version = Resources["AboutcyleLioVersion"].ToString();

			// 3. 设置语言
			GlobalManager.AppSettings.LoadSettings();
			// 3.1 Desired Localizable resource culture (language)
			cymeTo.Resources.LocalizableResourceCulture.Culture = GlobalManager.AppSettings.CultureInfo;

			//设置格式化数字显示为英文数字显示方式
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

			Helper.Themes = Helper.ReadXml(ConfigNode.Themes.ToString());

			//4. 读取当前存储的界面语言
			string localizableResourceName = Helper.ReadXml(ConfigNode.Language.ToString());
			if (!string.IsNullOrEmpty(localizableResourceName))
				Rs.SetLanguage(localizableResourceName);
			else
				Rs.SetLanguage(CultureInfo.InstalledUICulture.Name);

			// 5. 启动画面：初始化运行环境，完成后打开登录窗口
			ShowSplash();

			ResourceDictionary dict = new ResourceDictionary();
			if (string.IsNullOrEmpty(Helper.Themes))
				return;
			// A theme name only reaches this point when it is non-empty; with no stored theme the
			// method returns early and the dictionaries from App.xaml stay as they are.
			dict.Source = new Uri(string.Format("Themes/{0}.xaml", Helper.Themes), UriKind.RelativeOrAbsolute);

			//移除旧主题资源集
			ResourceDictionary dictToDel = Resources.MergedDictionaries.LastOrDefault();
			// Assumes the last merged dictionary is the current theme; removing it before adding
			// keeps only one theme active. With no merged dictionaries, LastOrDefault gives null
			// and Remove does nothing.
			Resources.MergedDictionaries.Remove(dictToDel);
			Resources.MergedDictionaries.Add(dict);
		}

		/// <summary>
		/// The splash creates the folders the program writes to (Config for the saved accounts,
		/// the plan folder) on a worker thread; as it closes, the login window opens, so a window is
		/// still open when the splash goes and the application does not shut down.
		/// </summary>
		private void ShowSplash()
		{
			SplashWindow splash = new SplashWindow(progress =>
			{
				System.IO.Directory.CreateDirectory(GlobalManager.ConfigDirectory);
				progress(0.5);
				System.IO.Directory.CreateDirectory(GlobalManager.PlanDirectory);
				progress(1.0);
			});
			splash.Closing += (s, a) => new LoginWindow().Show();
			splash.Show();
		}

		/// <summary>
		/// 解析启动参数中的切换用户信息
		/// </summary>
		private void ParseStartupArgs(string[] args)
		{
			try
			{
				// Reset first so a run without arguments always starts with no switch user.
				IsLogout = false;
				SwitchUser = null;
				List<string> argsList = new List<string>();
				if (args != null && args.Length > 0 && !string.IsNullOrEmpty(args[0]))
				{
					// The first argument is read as "log_name=...&pwd=..." pairs. A pair with no
					// '=' throws, which the empty catch swallows, leaving IsLogout true with a
					// partly filled SwitchUser.
					var split = args[0].Split('&').ToList();
					IsLogout = true;
					SwitchUser = new LoginAccount();
					split.ForEach((item) => {
						// Matching uses Contains, so a key holding "log_name" anywhere is taken;
						// anything after a second '=' is dropped.
						if (item.Contains("log_name"))
						{
							SwitchUser.log_name = item.Split('=')[1];
						}
						else if (item.Contains("pwd"))
						{
							SwitchUser.pwd = item.Split('=')[1];
						}
					});
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			GlobalManager.AppSettings.SaveSettings();
			base.OnExit(e);
		}

		/// <summary>
		/// WPF线程异常
		/// </summary>
		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
			if (e.Exception != null)
				Helper.ExceptionHandle(e.Exception);
			// Marking the exception handled keeps the application running instead of closing.
			e.Handled = true;
		}

		/// <summary>
		/// 非UI线程中发生的未经处理的异常
		/// </summary>
		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
			Exception exception = e.ExceptionObject as Exception;
			if (exception != null)
				Helper.ExceptionHandle(exception);
		}


		private static double? currentSystemDPI;
		/// <summary>
		/// 获取系统DPI倍数
		/// </summary>
		/// <returns></returns>
		public static double GetCurrentDPIRadio()
		{
			// Divides by 96 because that is the 100% scale DPI; 144 DPI gives 1.5.
			return System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(Helper.GetMainWindow()).Handle).DpiY / 96d;
		}
		public static double CurrentSystemDPI
		{
			get
			{
				// Cached after the first read, so DPI changes while running are not seen.
				if (!currentSystemDPI.HasValue)
					currentSystemDPI = GetCurrentDPIRadio();
				return currentSystemDPI.Value;
			}
		}

		public static MainWindow CurrentMainWindow
		{
			get { return (MainWindow)Application.Current.MainWindow; }
		}

		/// <summary>
		/// A plan file handed over at startup; MainWindow opens it once initialized.
		/// </summary>
		public string StartupPlanPath;

		public static bool IsLogout;

		/// <summary>
		/// 切换用户时使用，这里设置为静态变量，方便各个组件使用
		/// </summary>
		public static LoginAccount SwitchUser;
	}
}
