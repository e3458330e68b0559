/*
 * Presets for optional application behaviour, stored as nullable values so that a setting absent
 * from the config JSON stays null and can be told apart from an explicit false.
 */
using System.Windows;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class ExtraSettings
    {
        public bool? AllowAdvancedSettings { get; set; }
        public string UnlockPass { get; set; }
        public bool? UseCustomCountryAsDefault { get; set; }
        public bool? AutoStartApplicationOnStartUp { get; set; }
        public bool? StartupMaximized { get; set; }
        public bool? PreferencesHidden { get; set; }
        public bool? ConnectivityHidden { get; set; }
        public bool? ShowShutdownConfirmation { get; set; }
        /// <summary>
        /// When enabled, UsageMetrics data can be send via telemetry services
        /// </summary>
        public bool? EnableUsageMetrics { get; set; }
    }
}
