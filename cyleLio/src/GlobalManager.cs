/*
 * Holds application-wide paths and shared service objects, all created once by the static
 * constructor the first time any member is accessed. Data paths come from the user's
 * ApplicationData folder, while configuration, saved accounts and logs sit beside the executable.
 * Settings are loaded before the widget persistence manager is built, because that manager
 * receives the "AppSettings" node of the loaded settings document. SaveAccounts and CurrentAccount
 * are not set here and stay null until assigned elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyleLio.Model;
using cyleLio.Utilities.Persistence;
using cymeTo.Core.Message;
using cymeTo.Core.Services;

namespace cyleLio
{
    /// <summary>
    /// 程序全局管理器,该对象为静态对象将程序运行过程中将没有任何操作的情况下，创建
    /// </summary>
    public static class GlobalManager
    {
        /// <summary>
        /// 获取或设置config的文件目录。默认为App.exe.config所相对路径目录的Config目录下
        /// </summary>
        public static readonly string ConfigDirectory;
        /// <summary>
        /// cyleLio数据目录，默认为系统的ApplicationData目录下
        /// </summary>
        public static readonly string AppDataDirectory;
        /// <summary>
        /// 获取或设置Plans的文件目录。默认为cyleLio数据目录的PlanSets目录下
        /// </summary>
        public static string PlanDirectory;
        /// <summary>
        /// 保存之前登录账户的目录，默认为Config目录下的SavedAccounts
        /// </summary>
        public static readonly string SaveAccountsDirName;
        /// <summary>
        /// 应用程序设置对象
        /// </summary>
        public static readonly ApplicationSettings AppSettings;
        /// <summary>
        /// 应用程序状态对象
        /// </summary>
        public static readonly ApplicationStatus AppStatus;
        /// <summary>
        /// 消息管理器
        /// </summary>
        public static readonly MessageManager MM;
        /// <summary>
        /// 日志服务对象
        /// </summary>
        public static readonly LogService LS;
        /// <summary>
        /// 窗体持久化管理器
        /// </summary>
        public static readonly WidgetPersistenceManager WPM;
        /// <summary>
        /// 已保存登录过的账号集合
        /// </summary>
        public static List<LoginAccount> SaveAccounts;
        /// <summary>
        /// 当前登录的账号
        /// </summary>
        public static LoginAccount CurrentAccount;
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static GlobalManager()
        {
            //路径设置
            AppDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cyleLio");
            // Built separately from AppDataDirectory but resolves to its PlanSets subfolder, and
            // unlike it this field is writable.
            PlanDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cyleLio", "PlanSets");
            // Relative to the executable's base directory, so with a base of "D:\App\" the saved
            // accounts folder becomes "D:\App\Config\SavedAccounts".
            ConfigDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            SaveAccountsDirName = Path.Combine(ConfigDirectory, @"SavedAccounts");
            AppSettings = new ApplicationSettings();
            AppStatus = new ApplicationStatus();
            MM = new MessageManager();
            // Log files go to a Logs folder beside the executable, not under the ApplicationData
            // folder.
            LS = new LogService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Logs"));
            AppSettings.LoadSettings();
            // The node passed is null when the loaded document has no matching "AppSettings" node.
            WPM = new WidgetPersistenceManager(AppSettings.SettingsDocument.SelectSingleNode("AppSettings"));
        }
    }
}
