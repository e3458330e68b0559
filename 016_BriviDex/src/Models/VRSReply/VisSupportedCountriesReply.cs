/*
 * Immutable record for the list of supported countries, read from an unqualified
 * ArrayOfVisSupportedCountry root; the parameterless constructor starts it with an empty array
 * rather than null.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// XmlElement on the array means the items appear directly as repeated VisSupportedCountry
    /// children, with no wrapper.
    /// </summary>
    [XmlRoot("ArrayOfVisSupportedCountry", Namespace="", IsNullable=false)]
    [XmlType(AnonymousType = true)]
    [DesignerCategory("code")]
    [Serializable]
    public sealed record VisSupportedCountriesReply(
        [property: XmlElement("VisSupportedCountry")]
        VisSupportedCountryItemReply[] VisSupportedCountryItemReplies)
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisSupportedCountriesReply"/> class.
        /// </summary>
        public VisSupportedCountriesReply() : this(Array.Empty<VisSupportedCountryItemReply>()) { }
    }
}
