/*
 * Defines a subscription web service's reply and the subscription data it carries, marked for XML
 * serialization at the root and for data-contract serialization of the members. Helper methods on
 * the reply test the optional internal license type against the single-seat and site values of
 * LicenseType.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.CRSSubscription
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("SubscriptionReply", Namespace="https://subscription.example/webservices/", IsNullable=false)]
    [DataContract]
    public class SubscriptionServiceReply
    {

        public Info SubscriptionInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a reply without an error value leaves it null rather than 0.
        /// </summary>
        [DataMember]
        public int? error { get; set; }

        public bool HasValueInternalLicenseType()
        {
            return SubscriptionInfo.InternalLicenseType != null;
        }

        /// <summary>
        /// Call only after HasValueInternalLicenseType returns true; casting a null uint? to uint
        /// throws InvalidOperationException.
        /// </summary>
        public uint GetValueInternalLicenseType()
        {
            return (uint)SubscriptionInfo.InternalLicenseType;
        }

        public bool IsSingleInternalLicenseType()
        {
            if (HasValueInternalLicenseType())
            {
                // Compares numeric values, so it relies on the service's codes matching the
                // underlying values of the LicenseType enum.
                if ((uint)SubscriptionInfo.InternalLicenseType == (uint)LicenseType.SINGLESEAT)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSiteInternalLicenseType()
        {
            if (HasValueInternalLicenseType())
            {
                if ((uint)SubscriptionInfo.InternalLicenseType == (uint)LicenseType.SITE)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The data-contract name SubscriptionInfo, not the class name Info, names this type when it is
    /// serialized.
    /// </summary>
    [DataContract(Name = "SubscriptionInfo")]
    public class Info
    {
        [DataMember]
        public string ActivationCode
        {
            get;
            set;
        }

        [DataMember]
        public int ProductID
        {
            get;
            set;
        }

        [DataMember]
        public DateTime NewEndDate
        {
            get;
            set;
        }

        [DataMember]
        public uint RenewalCounter
        {
            get;
            set;
        }

        [DataMember]
        public string RemovalCode
        {
            get;
            set;
        }

        [DataMember]
        public bool HasPreConfig
        {
            get;
            set;
        }

        [DataMember]
        public uint LicenseType
        {
            get;
            set;
        }

        [DataMember]
        public string CompanyName
        {
            get;
            set;
        }

        [DataMember]
        public string ParentLicenseCode
        {
            get;
            set;
        }

        [DataMember]
        public int ParentProductID
        {
            get;
            set;
        }

        [DataMember]
        public DateTime ParentNewEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike RenewalCounter, so a missing parent counter stays null.
        /// </summary>
        [DataMember]
        public uint? ParentRenewalCounter
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the service sends none; EmitDefaultValue true means a null is still written
        /// out when serializing.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public uint? InternalLicenseType
        {
            get;
            set;
        }
    }

    public enum AppMode
    {
        /// <summary>
        /// APPMODE_CRS_UNKNOWN               (0x00)
        /// </summary>
        APPMODE_CRS_UNKNOWN = 0x00,
        /// <summary>
        /// Has no explicit value and so takes 1, the next value after 0x00.
        /// </summary>
        APPMODE_CRS_FULL,
    }
}
