using System.Linq;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// BelgiumCustomSettings holds the entities needed for serving requests from the Belgium back
    /// The belgium backlocation is defined in EmbeddedConfigFile - Presets - Selection - Server
    /// </summary>
    public class BelgiumCustomSettings
    {
        /// <summary>
        /// Each value is kept as the string read from the configuration. Nothing here checks, trims
        /// or parses it.
        /// </summary>
        public string UserNationalId { get; set; }
        public string UserId { get; set; }
        public string OrganisationCompanyId { get; set; }
        public string OrganisationId { get; set; }
        public string TargetOrganisationCompanyId { get; set; }
        public string TargetOrganisationId { get; set; }
    }
}
