using System;
using System.Globalization;
using System.IO;

namespace cyleLio.Common
{
    /// <summary>
    /// Registration files in the program folder.
    /// </summary>
    public class RegisterInfo
    {
        private static RegisterInfo _instance;

        public static RegisterInfo GetInstance()
        {
            if (_instance == null)
                _instance = new RegisterInfo();
            return _instance;
        }

        /// <summary>
        /// The version: the modification dates of device_register.key and register_info.key in
        /// the program folder, joined by "-"; a missing file gives an empty part.
        /// </summary>
        public string GetVerNum()
        {
            return FileDate("device_register.key") + "-" + FileDate("register_info.key");
        }

        private static string FileDate(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            return File.Exists(path) ? File.GetLastWriteTime(path).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
