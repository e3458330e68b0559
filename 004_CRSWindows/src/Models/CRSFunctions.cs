using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// Maps the cross-platform X enums onto the subscription enums. A value without a case maps to
    /// UNKNOWN rather than throwing.
    /// </summary>
    public static class CRSFunctions
    {
        public static PlatformOS XPlatformOSToPlatformOS(XPlatform platform)
        {
            switch (platform)
            {
                // All four Windows variants collapse into the single WINDOWS value, so this
                // mapping cannot be reversed.
                case XPlatform.WINDOWS_UWP:
                case XPlatform.WINDOWS_81:
                case XPlatform.WINDOWS_PHONE_81:
                case XPlatform.WINDOWS_DESKTOP:
                    return PlatformOS.WINDOWS;
                case XPlatform.ANDROID:
                    return PlatformOS.ANDROID;
                case XPlatform.IOS:
                    return PlatformOS.IOS;
                default:
                    return PlatformOS.UNKNOWN;
            }
        }

        public static DeviceType XDeviceTypeToDeviceType(XDeviceType deviceType)
        {
            switch (deviceType)
            {
                case XDeviceType.TABLET:
                    return DeviceType.TABLET;
                case XDeviceType.MOBILEPHONE:
                    return DeviceType.MOBILEPHONE;
                case XDeviceType.DESKTOP:
                    return DeviceType.DESKTOP;
                default:
                    return DeviceType.UNKNOWN;
            }
        }
    }
}
