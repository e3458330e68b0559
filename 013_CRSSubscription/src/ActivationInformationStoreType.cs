/*
 * Lists the storage formats for activation information; XML is the only member.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription.Extensions;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace com.fennozo.CRSSubscription
{
    public enum ActivationInformationStoreType
    {
        XML,
    }
}
