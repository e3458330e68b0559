/*
 * Defines the abstract custom settings element that can be nested inside a request's settings
 * element, and one concrete variant carrying organisation and user identifiers. Each instance
 * converts itself to XML through the shared ToXElement extension, and the XmlRoot on the base
 * names the element custom_settings.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using com.fennozo.BriviDex.Models.Extensions;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot("custom_settings", Namespace = Constants.XNAMESPACE)]
    public abstract class CustomSettings
    {
        #region Methods

        /// <summary>
        /// Virtual so a variant can replace the default ToXElement conversion with its own element.
        /// </summary>
        public virtual XElement GenerateXElement()
        {
            return this.ToXElement();
        }
        #endregion
    }

    public class CustomSettingsBE : CustomSettings
    {
        /// <summary>
        /// Stores the six identifiers as given; null or empty values are accepted without
        /// validation.
        /// </summary>
        public CustomSettingsBE(string organisationCompanyId,
            string organisationId,
            string targetOrganisationCompanyId,
            string targetOrganisationId,
            string userId,
            string userNationalId)
        {
            OrganisationCompanyId = organisationCompanyId;
            OrganisationId = organisationId;
            TargetOrganisationCompanyId = targetOrganisationCompanyId;
            TargetOrganisationId = targetOrganisationId;
            UserId = userId;
            UserNationalId = userNationalId;
        }

        /// <summary>
        /// Get-only, so every identifier is fixed once the constructor runs.
        /// </summary>
        public string UserNationalId { get; }
        public string UserId { get; }
        public string OrganisationCompanyId { get; }
        public string OrganisationId { get; }
        public string TargetOrganisationCompanyId { get; }
        public string TargetOrganisationId { get; }
    }
}
