/*
 * Platform and device-type identifiers. Both enums start with UNKNOWN at zero, and XPlatform
 * numbers its platforms explicitly from 1 to 6.
 */
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.Models
{
    public enum XPlatform
    {
        UNKNOWN = 0,
        WINDOWS_UWP = 1,
        WINDOWS_81 = 2,
        WINDOWS_PHONE_81 = 3,
        ANDROID = 4,
        IOS = 5,
        WINDOWS_DESKTOP = 6
    }

    public enum XDeviceType
    {
        UNKNOWN,
        TABLET,
        MOBILEPHONE,
        DESKTOP,
    }
}
