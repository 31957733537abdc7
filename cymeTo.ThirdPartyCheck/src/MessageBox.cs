/*
 * Declares this project's own button-set and icon choices for message boxes, each starting with
 * Default at zero.
 */
using System.Windows;
using cymeTo.ThirdPartyCheck.Properties;

namespace cymeTo.ThirdPartyCheck
{
    public enum MessageBoxButton
    {
        Default = 0,
        OK = 1,
        OKCancel = 2,
        YesNo = 3,
    }

    public enum MessageBoxImage
    {
        Default = 0,
        Error = 1,
        Information = 2,
        Success = 3,
    }

}
