/*
 * Bundles the files an update needs (selection, info, database and release files) plus size info,
 * serialized by Newtonsoft.Json in the order set by each JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace com.fennozo.UpdateBusinessEntities
{
    public class AvailableUpdateViewModel
    {
        public AvailableUpdateViewModel()
        {
        }

        [JsonProperty(Order = 0)]
        public DatabaseSelectionFileViewModel DatabaseSelectionFile { get; set; }

        /// <summary>
        /// Order 2 puts database files after the info files in the JSON even though this property
        /// is declared first, since Newtonsoft.Json follows Order rather than declaration position.
        /// </summary>
        [JsonProperty(Order = 2)]
        public IEnumerable<DatabaseUpdateFileViewModel> DatabaseFiles { get; set; }

        [JsonProperty(Order = 1)]
        public IEnumerable<DatabaseInfoFileViewModel> DatabaseInfoFiles { get; set; }

        [JsonProperty(Order = 3)]
        public ReleaseFileViewModel ReleaseFile { get; set; }

        [JsonProperty(Order = 4)]
        public UpdateInfoViewModel UpdateInfo { get; set; }
    }
}
