/*
 * Fluent builder that collects six user and organisation identifiers as strings and passes them to
 * a new CustomSettingsBE when Build is called. Each setter stores one value and returns the same
 * builder, so calls chain in any order. Values that are never set stay null.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class CustomSettingsBuilderBE : CustomSettingsBuilder<CustomSettingsBE, CustomSettingsBuilderBE>
    {
        /// <summary>
        /// All six fields start null and are only passed through; nothing here validates or trims
        /// them.
        /// </summary>
        private string _userNationalId;
        private string _userId;
        private string _organisationCompanyId;
        private string _organisationId;
        private string _targetOrganisationCompanyId;
        private string _targetOrganisationId;

        /// <summary>
        /// Set the user national identifier.
        /// </summary>
        /// <param name="userNationalID">Users national id.</param>
        public virtual CustomSettingsBuilderBE SetUserNationalID(string userNationalID)
        {
            _userNationalId = userNationalID;
            return this;
        }
        public virtual CustomSettingsBuilderBE SetUserID(string userID)
        {
            _userId = userID;
            return this;
        }
        public virtual CustomSettingsBuilderBE SetOrganisationCompanyID(string organisationCompanyID)
        {
            _organisationCompanyId = organisationCompanyID;
            return this;
        }
        public virtual CustomSettingsBuilderBE SetOrganisationID(string organisationID)
        {
            _organisationId = organisationID;
            return this;
        }
        public virtual CustomSettingsBuilderBE SetTargetOrganisationCompanyID(string targetOrganisationCompanyID)
        {
            _targetOrganisationCompanyId = targetOrganisationCompanyID;
            return this;
        }
        public virtual CustomSettingsBuilderBE SetTargetOrganisationID(string targetOrganisationID)
        {
            _targetOrganisationId = targetOrganisationID;
            return this;
        }

        /// <summary>
        /// Each call creates a new object from the current values, so the builder can be reused or
        /// changed between builds.
        /// </summary>
        public override CustomSettingsBE Build()
        {
            // The argument order differs from the setters' order, and every argument is a string,
            // so a swapped position would still compile.
            return new CustomSettingsBE(_organisationCompanyId, _organisationId, _targetOrganisationCompanyId, _targetOrganisationId, _userId, _userNationalId);
        }
    }
}
