namespace com.fennozo.CRS.Windows.Models.CustomSettings
{
    /// <summary>
    /// The custom settings of the Belgian vehicle registration server, kept in the preferences.
    /// </summary>
    public class CustomSettingsBE
    {
        /// <summary>
        /// Every value is a plain string and stays null until it is set.
        /// </summary>
        public string UserNationalId { get; set; }
        public string UserId { get; set; }
        public string OrganisationCompanyId { get; set; }
        public string OrganisationId { get; set; }
        public string TargetOrganisationCompanyId { get; set; }
        public string TargetOrganisationId { get; set; }
    }
}
