/*
 * VRD request info element, vrd_request_info, carrying a registration id written as reg_id and a
 * VRD version; it can be built from the two strings or from a builder, and is fixed after
 * construction.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml.Linq;
using com.fennozo.BriviDex.Models.Extensions;
using com.fennozo.BriviDex.Models.Builders;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_VRD_DATA_INFO, Namespace = Constants.XNAMESPACE)]
    public class VrdRequestInfo
    {
        [DataMember(Name = Constants.XE_VRD_ID)]
        [XmlElement(Constants.XE_VRD_ID)]
        public string RegistrationId { get; }

        [DataMember(Name = Constants.XE_VRD_VERSION)]
        [XmlElement(Constants.XE_VRD_VERSION)]
        public string VrdVersion { get; }

        /// <summary>
        /// Stores both strings as given, without validation.
        /// </summary>
        public VrdRequestInfo(string regId, string vrdVersion)
        {
            RegistrationId = regId;
            VrdVersion = vrdVersion;
        }
        public VrdRequestInfo(VrdRequestInfoBuilder vrdRequestInfoBuilder)
        {
            this.RegistrationId = vrdRequestInfoBuilder.GetRegistrationId();
            this.VrdVersion = vrdRequestInfoBuilder.GetVrdVersion();
        }
        /// <summary>
        /// Conversion is left to the shared ToXElement extension, like the other request parts.
        /// </summary>
        public XElement GenerateXElement()
        {
            return this.ToXElement();
        }
    }
}
