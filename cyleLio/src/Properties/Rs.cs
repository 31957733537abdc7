/*
 * Wraps this assembly's Resources table in a localizable resource manager reached through the
 * single static Instance. Static helpers look up strings through it and switch the application
 * language, persisting the choice and refreshing the main window's title bar.
 */
namespace cyleLio.Properties
{
    using System.CodeDom.Compiler;
    using System.Globalization;
    using cymeTo.Resources;
    using cyleLio;
    using System.Runtime.CompilerServices;

    public class Rs : AbstractLocalizableResourceManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringValue(string key)
        {
            return Instance.GetString(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLanguage(string languageName)
        {
            Common.ConfigNode configNode = Common.ConfigNode.Language;
            Common.Helper.WriteXml(configNode.ToString(), languageName);

            GlobalManager.AppSettings.CultureInfo = CultureInfo.GetCultureInfo(languageName);
            // The resource manager's lookup culture is set from the same CultureInfo that
            // AppSettings holds, so later GetString calls return strings for the new language.
            LocalizableResourceCulture.Culture = GlobalManager.AppSettings.CultureInfo;

            GlobalManager.AppSettings.SaveSettings();
            var window = Common.Helper.GetMainWindow();
            if (window != null)
            {
                // The main window or its title bar may not exist yet, for example during startup,
                // so both are checked before the title bar is refreshed.
                if (window.titleBar != null)
                {
                    window.titleBar.LanguageChange();
                }
            }
        }

        public Rs() : base(new System.Resources.ResourceManager("cyleLio.Properties.Resources", typeof(Rs).Assembly))
        {
        }

        public static readonly Rs Instance = new Rs();
    }
}
