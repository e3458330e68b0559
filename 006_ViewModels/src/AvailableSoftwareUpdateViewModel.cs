/*
 * Describes a software update by version and source, serialized by Newtonsoft.Json in that order.
 */
using Newtonsoft.Json;

namespace com.fennozo.UpdateBusinessEntities
{
    public class AvailableSoftwareUpdateViewModel
    {
        [JsonProperty(Order = 0)]
        public string version { get; set; }

        [JsonProperty(Order = 1)]
        public string source { get; set; }

        /// <summary>
        /// True only when both source and version hold non-whitespace text; if either is null,
        /// empty or blank, this is false.
        /// </summary>
        public bool SoftwareUpdateAvailable
        {
            get
            {
                return (!string.IsNullOrWhiteSpace(source) && !string.IsNullOrWhiteSpace(version));
            }
        }
    }
}
