/*
 * Selection settings read by Json.NET. Enum values are converted to and from their names rather
 * than numbers, and every property is nullable, so a setting left out of the JSON stays null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class Selection
    {
        /// <summary>
        /// Bound to the JSON key DBRegion instead of the property name.
        /// </summary>
        [JsonProperty("DBRegion"), JsonConverter(typeof(StringEnumConverter))]
        public DBRegion? DatabaseRegion { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public CRSLocale? Language { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public CRSCountry? Country { get; set; }

        public bool? WorstCase { get; set; }

        public bool? QuickSelection { get; set; }

        public bool? SearchEnabled { get; set; }

        public bool? ManualSelectionSearchFieldEnabled { get; set; }
    }
}
