/*
 * XML reply model for app store calls; the AppStoreReply root in the service namespace maps its
 * optional error element to Error.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.NorreNex.Models.Reply
{
    [DataContract]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Constants.XMLROOT_APPSTORE_REPLY, Namespace = Constants.NS_SERVICE, IsNullable = false)]
    public class AppStoreReply
    {
        [XmlElement(ElementName = "error")]
        public int? Error { get; set; }
    }

}
