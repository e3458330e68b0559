/*
 * Update-related presets, with nullable fields so that a value missing from the JSON stays null
 * rather than taking a default.
 */
using System;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class DownloadUpdates
  {
        public bool? EnableAppUpdatesOption { get; set; }
        public bool? DownloadAppUpdates { get; set; }
        public bool? EnableDataUpdatesBackground { get; set; }
        public bool? AllowMobileDataForUpdates { get; set; }
        public bool? CheckLocalStorageFullDatabase { get; set; }
        public bool? RemoveLocalSourceData { get; set; }
        public TimeSpan? ScheduledStartTime { get; set; }
        public TimeSpan? ScheduledEndTime { get; set; }
        public bool? SuppressStartupDataUpdateMessage { get; set; }

        public Server Server { get; set; }
        
        public int? DataUpdateMode { get; set; }
        
        public DatabaseSource? DatabaseSource { get; set; }
        
        /// <summary>
        /// Works on the server passed in, not on this object's Server property, and returns null
        /// when that server is null.
        /// </summary>
        public Authentication GetUpdateServerAuthentication(Server server)
        {
            return server?.Authentication;
        }
    }
}
