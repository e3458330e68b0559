/*
 * XML reply models for authentication. AuthenticationReply reads the OnlineEditionAccountInfo
 * element into AccountInfo, which nests subscription, CRS configuration, KBA account and password
 * data. Boolean flags are not serialised directly: each XmlIgnore bool has a string twin that
 * XmlSerializer reads and writes instead. Numeric and date fields are nullable, so they stay null
 * when their elements are absent.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.NorreNex.Models.Reply
{
    [DataContract]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Constants.XMLROOT_ONLINEEDITION_REPLY, Namespace = Constants.NS_SERVICE, IsNullable = false)]
    public class AuthenticationReply : OnlineEditionReply
    {
        /// <summary>
        /// The element name differs from the property name, so the account data is expected under
        /// OnlineEditionAccountInfo.
        /// </summary>
        [DataMember]
        [XmlElement("OnlineEditionAccountInfo")]
        public AccountInfo Account { get; set; }
    }

    public class StatusInfo
    {
        public uint? StatusID { get; set; }

        public string StatusDescription { get; set; }
    }

    public class ProductInfo
    {
        public string ArticleNr { get; set; }
        public uint? ProductID { get; set; }

        public string ProductName { get; set; }

        public string ProductShortName { get; set; }
    }

    /// <summary>
    /// Subscription record with nested Product and Status objects; EndDate and BuildType stay null
    /// when their elements are missing.
    /// </summary>
    public class SubscriptionInfo
    {
        public string AddressName { get; set; }
        public string LicenseCode { get; set; }

        public DateTime? EndDate { get; set; }

        public int? BuildType { get; set; }


        public ProductInfo Product { get; set; }
        public StatusInfo Status { get; set; }
    }

    public class CRSConfigInfo
    {
        /// <summary>
        /// AutoSelection and WorstCase are plain bools that XmlSerializer parses itself, not
        /// through a string twin like the three flags below.
        /// </summary>
        public bool AutoSelection { get; set; }
        public bool WorstCase { get; set; }

        [XmlIgnore]
        public bool UserHasConfig { get; set; }

        [XmlElement("UserHasConfig")]
        public string UserHasConfigSerialise
        {
            get
            {
                // Writes the capitalised True or False, the same forms the setter checks first.
                return UserHasConfig ? "True" : "False";
            }
            set
            {
                // The string "True" sets the flag to true. "1" or "true" fall through to
                // XmlConvert.ToBoolean, which also returns true. "yes" throws FormatException, and
                // a null value throws on Equals.
                if (value.Equals("True"))
                    UserHasConfig = true;
                else if (value.Equals("False"))
                    UserHasConfig = false;
                else
                    UserHasConfig = XmlConvert.ToBoolean(value);
            }
        }

        [XmlIgnore]
        public bool OemID { get; set; }

        [XmlElement("OemID")]
        public string OemIDSerialise
        {
            get
            {
                return OemID ? "True" : "False";
            }
            set
            {
                if (value.Equals("True"))
                    OemID = true;
                else if (value.Equals("False"))
                    OemID = false;
                else
                    OemID = XmlConvert.ToBoolean(value);
            }
        }

        [XmlIgnore]
        public bool ISOColours { get; set; }

        [XmlElement("ISOColours")]
        public string ISOColoursSerialise
        {
            get
            {
                return ISOColours ? "True" : "False";
            }
            set
            {
                if (value.Equals("True"))
                    ISOColours = true;
                else if (value.Equals("False"))
                    ISOColours = false;
                else
                    ISOColours = XmlConvert.ToBoolean(value);
            }
        }

        public uint? LanguageID { get; set; }
        public uint? LicensePlateCountry { get; set; }
        public uint? VinCountry { get; set; }
        public uint? StartPage { get; set; }


    }

    /// <summary>
    /// Password expiry state, also used by ChangePasswordReply and PasswordInfoReply; both flags
    /// use the same True/False string mapping as CRSConfigInfo.
    /// </summary>
    public class PasswordInfo
    {
        [XmlIgnore]
        public bool IsAboutToExpire { get; set; }

        [XmlElement("IsAboutToExpire")]
        public string IsAboutToExpireSerialise
        {
            get
            {
                return IsAboutToExpire ? "True" : "False";
            }
            set
            {
                if (value.Equals("True"))
                    IsAboutToExpire = true;
                else if (value.Equals("False"))
                    IsAboutToExpire = false;
                else
                    IsAboutToExpire = XmlConvert.ToBoolean(value);
            }
        }

        [XmlIgnore]
        public bool IsExpired { get; set; }

        [XmlElement("IsExpired")]
        public string IsExpiredSerialise
        {
            get
            {
                return IsExpired ? "True" : "False";
            }
            set
            {
                if (value.Equals("True"))
                    IsExpired = true;
                else if (value.Equals("False"))
                    IsExpired = false;
                else
                    IsExpired = XmlConvert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Unlike the uint identifiers, DaysToExpire is a signed int, so negative values
        /// deserialise.
        /// </summary>
        public int? DaysToExpire { get; set; }
        public DateTime? PasswordDate { get; set; }
        public DateTime? DayOfExpiry { get; set; }

    }

    /// <summary>
    /// Top-level account data; IsActive reaches XML only through IsActiveSerialise.
    /// </summary>
    public class AccountInfo
    {
        public uint? UserID { get; set; }
        public string CustomerDebnumber { get; set; }

        [XmlIgnore]
        public bool IsActive { get; set; }

        [XmlElement("IsActive")]
        public string IsActiveSerialise 
        {
            get 
            {
                return IsActive ? "True" : "False";
            }
            set
            {
                if (value.Equals("True"))
                    IsActive = true;
                else if (value.Equals("False"))
                    IsActive = false;
                else
                    IsActive = XmlConvert.ToBoolean(value);
            }
        }

        public SubscriptionInfo SubscriptionInfo { get; set; }
        public CRSConfigInfo CRSConfig { get; set; }

        public KBAAccountInfo KBAAccountInfo { get;  set; }

        public PasswordInfo PasswordInfo { get; set; }
    }

    public class KBAAccountInfo
    {
        public string KBAUserName { get; set; }
        public string KBAPassword { get; set; }
        public DateTime? KBAPasswordDate { get; set; }
        public string KBAName { get; set; }
    }
} 
