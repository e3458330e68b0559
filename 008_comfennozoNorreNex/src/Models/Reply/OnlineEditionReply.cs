/*
 * Abstract base of the Online Edition replies. It holds a nullable error code and description
 * under lower-case element names for both XmlSerializer and the DataContract serialiser, and
 * ErrorDescription is also marked XmlIgnore.
 */
using System.Xml.Serialization;

namespace com.fennozo.NorreNex.Models.Reply
{
    [System.Runtime.Serialization.DataContract]
    public abstract class OnlineEditionReply
    {
        [System.Runtime.Serialization.DataMember(Name = "error", IsRequired = false)]
        [XmlElement(ElementName = "error", IsNullable = true)]
        public int? Error { get; set; }

        [XmlIgnore]
        [System.Runtime.Serialization.DataMember(Name ="errorDescription", IsRequired = false)]
        [XmlElement(ElementName = "errorDescription", IsNullable = true)]
        public string ErrorDescription { get; set; }
    }
}
