/*
 * Immutable record for one supported country: name, country id, a list of actions, a plate pattern
 * string and a plate code. The parameterless constructor fills in empty strings, an empty action
 * array and CNTR_OTHER, so nothing starts null.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// VisActions has only XmlArrayItem, so its wrapper element takes the property name and each
    /// item is a VisAction element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [DesignerCategory("code")]
    [Serializable]
    public sealed record VisSupportedCountryItemReply(
        [property: XmlElement("CountryName")] string CountryName,
        [property: XmlElement("CountryId")]   VisCountryReply CountryId,
        [property: XmlArrayItem("VisAction", IsNullable = false)]
        VisActionReply[] VisActions,
        [property: XmlElement("ValidPlateRegexPattern")]
        string ValidPlateRegexPattern,
        [property: XmlElement("CountryPlateCode")]
        string CountryPlateCode)
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisSupportedCountryItemReply"/> class.
        /// </summary>
        public VisSupportedCountryItemReply() : this(string.Empty, VisCountryReply.CNTR_OTHER, Array.Empty<VisActionReply>(), "", "") { }
    }
}
