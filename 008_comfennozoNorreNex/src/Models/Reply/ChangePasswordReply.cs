/*
 * Reply model for a password change; it keeps the OnlineEditionReply root and error fields and
 * adds a Result string and a PasswordInfo block.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.NorreNex.Models.Reply
{
    [DataContract]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Constants.XMLROOT_ONLINEEDITION_REPLY, Namespace = Constants.NS_SERVICE, IsNullable = false)]
    public class ChangePasswordReply : OnlineEditionReply
    {
        [DataMember]
        [XmlElement(ElementName = "Result")]
        public string Result { get; set; }

        [DataMember]
        public PasswordInfo PasswordInfo { get; set; }
    }

}
