/*
 * VRS request info element holding the client license code as id_code and the start time as
 * start_time text; both are fixed at construction.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models.Extensions;
using System.Xml.Linq;
using System.Xml;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_VRS_DATA_INFO, Namespace = Constants.XNAMESPACE)]
    public class VrsRequestInfo
    {
        [DataMember(Name = "id_code")]
        [XmlElement("id_code")]
        public string ClientLicenseCode { get; }

        [DataMember(Name = "start_time")]
        [XmlElement("start_time")]
        public string From { get; }

        public VrsRequestInfo(string idCode, DateTime startTime)
        {
            ClientLicenseCode = idCode;
            // The invariant "O" round-trip format writes the date, the time to seven fractional
            // digits, and then Z for a Utc value, an offset for a Local value, or nothing for an
            // Unspecified one.
            From = startTime.ToString("O", System.Globalization.CultureInfo.InvariantCulture);
        }
        public XElement GenerateXElement()
        {
            return this.ToXElement();
        }
    }
}
