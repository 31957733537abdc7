using System;
using System.Windows;

namespace cyleLio
{
    /// <summary>
    /// Holds the splash screen shown while the main window loads, so that an error handler can
    /// take it down before showing its message.
    /// </summary>
    public static class SplashScreenHelper
    {
        private static SplashScreen _splashScreen;

        public static void ShowSplashScreen(string resourceName)
        {
            _splashScreen = new SplashScreen(resourceName);
            _splashScreen.Show(true, true);
        }

        public static void HideSplashScreen()
        {
            if (_splashScreen == null)
                return;
            _splashScreen.Close(TimeSpan.Zero);
            _splashScreen = null;
        }
    }
}
