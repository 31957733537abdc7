/*
 * Keeps process-wide static settings: the WPF Application and a display scale factor. The factor
 * reads as 0 until GetCurrentDPIRadio measures a window, so that method must run first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace cyleLio.Core.Model
{
    public class SystemSetting
    {
        public static Application App { get; set; }

        private static double? currentSystemDPI;
        /// <summary>
        /// 当前系统的DPI设定
        /// </summary>
        public static double CurrentSystemDPI
        {
            get { return currentSystemDPI.GetValueOrDefault(); }
            set { currentSystemDPI = value; }
        }

        /// <summary>
        /// 获取当前的DPI大小
        /// </summary>
        /// <param name="mainWindow"></param>
        public static void GetCurrentDPIRadio(Window mainWindow)
        {
            WindowInteropHelper helper = new WindowInteropHelper(mainWindow);
            // This is the vertical DPI divided by the 96 DPI base, so 144 DPI gives 1.5.
            CurrentSystemDPI = System.Drawing.Graphics.FromHwnd(helper.Handle).DpiY / 96d;
        }
    }
}
