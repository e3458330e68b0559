/*
 * Shared constants for the subscription code: error-code bases, service address and content-type
 * strings, XML templates, element names for both the SubscriptionRequest message and the stored
 * subscription info, request action names, hashing sizes and the grace period. Most members are
 * internal; the public ones include the license code length, the request actions and the SLC error
 * codes. Public const values are compiled into calling assemblies, so changing one takes effect
 * there only after those callers are rebuilt.
 */
namespace com.fennozo.CRSSubscription;

public class CRSSubscriptionConstants
{
    /// <summary>
    /// An instance field rather than a const, so it can only be read through an instance of this
    /// class.
    /// </summary>
    readonly internal string SHARED = "SHARED_SECRET_PLACEHOLDER";

    //Errors
    internal const int ACTIVATION_ERROR_BASE = 20000;
    /// <summary>
    /// Sits 2000 above ACTIVATION_ERROR_BASE, so codes such as 20032 and 20033 from
    /// SubscriptionInfo.UpdateDaysLeft stay below it.
    /// </summary>
    internal const int SUBSCRIPTIONREQUEST_HTTP_ERROR_BASE = 22000;
    /// <summary>
    /// SubscriptionInfoXMLSettings uses this as its File value.
    /// </summary>
    internal const string SUBSCRIPTIONINFO_FILENAME_XML = "crs.xml";
    public const int MAX_LENGTH_LICENSE_CODE = 8;
    /// <summary>
    /// {0} takes the host part, and the trailing slash lets an operation name be appended directly.
    /// </summary>
    internal const string SUBSCRIPTION_SERVICE_DEFAULT_BASE_ADDRESS = "{0}/ExtranetSubscriptionService/SubscriptionService.asmx/";
    internal const string SUBSCRIPTION_SERVICE_GATEWAY_BASE_ADDRESS = "{0}/CRSProxyService/SubscriptionService/";
    /// <summary>
    /// A form-encoded body, which fits the single named POST field defined next.
    /// </summary>
    internal const string CONTENTTYPE_XML_POST = "application/x-www-form-urlencoded";
    internal const string POST_PARAM_SUBSCRIPTIONXMLREQUEST = "subscriptionXMLRequest";
    internal const string OPERATION_SUBSCRIPTION_REQUEST = "SubscriptionRequest";
    /// <summary>
    /// Composite format template. Placeholders 0 to 9 take action, IDCode, license code, a
    /// ready-made ProductID element, build type, edition, software version, database version, local
    /// time and computer name. DeviceType is fixed at 3, and IpAddress, MacAddress, ModelName and
    /// Extra are fixed empty. Values are inserted as text, so any characters in them appear in the
    /// XML unchanged.
    /// </summary>
    internal const string EXS_XML = @"<?xml version=""1.0"" encoding=""utf-8""?><SubscriptionRequest Action=""{0:G}"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""><SubscriptionInfo><IDCode>{1:G}</IDCode><LicenseCode>{2:G}</LicenseCode>{3:G}</SubscriptionInfo><CRSInfo><BuildType>{4:G}</BuildType><Edition>{5:G}</Edition><SoftwareVersion>{6:G}</SoftwareVersion><DatabaseVersion>{7:G}</DatabaseVersion></CRSInfo><ClientInfo><LocalTime>{8:G}</LocalTime><ComputerName>{9:G}</ComputerName><PlatformOS>{10:G}</PlatformOS>{11:G}<IpAddress/><MacAddress/><DeviceType>3</DeviceType><ModelName/><Extra></Extra></ClientInfo></SubscriptionRequest>";
    /// <summary>
    /// Takes the opening and closing tag names as separate arguments, so callers pass the name
    /// twice: ("ProductID", 5, "ProductID") gives &lt;ProductID&gt;5&lt;/ProductID&gt;.
    /// </summary>
    internal const string XML_ELEMENT_WITH_VALUE = "<{0:G}>{1:G}</{2:G}>";
    internal const string XML_PRODUCTID_ELEMENT = "ProductID";
    internal const string XML_WINDOWSID_ELEMENT = "WindowsID";
    /// <summary>
    /// The resulting xsi:nil only parses when the enclosing root declares the xsi prefix, as
    /// EXS_XML does.
    /// </summary>
    internal const string XML_ELEMENT_EMPTY = "<{0:G} xsi:nil=\"true\"/>";
    /// <summary>
    /// The literal T is quoted and there is no fraction or offset. This matches the local constant
    /// in ActivationInformation.GenerateActivationInfoXML.
    /// </summary>
    internal const string LOCALTIME_FORMAT_XML = "yyyy-MM-dd'T'HH:mm:ss";

    //Table of supported request actions
    public const string EXS_REQUEST_ACTION_NEW = "new";
    /// <summary>
    /// These strings end up in the Action attribute through ActivationInformation.SetRequestAction
    /// or ExtranetRequestSettings.RequestAction.
    /// </summary>
    public const string EXS_REQUEST_ACTION_RENEWAL = "renewal";
    public const string EXS_REQUEST_ACTION_RESET = "reset";
    public const string EXS_REQUEST_ACTION_UPDATE = "update";
    public const string EXS_REQUEST_ACTION_INFO = "info";

    // ULONG MAX
    internal const ulong ULONG_MAX = 4294967295;

    // COMMON
    // Root element
    internal const string XE_SUBSCRIPTION_INFO = "SubscriptionInfo";
    internal const string XE_APP_MODE = "AppMode";
    internal const string XE_HAS_PRE_CONFIG = "HasPreConfig";
    internal const string XE_LICENSE_TYPE = "LicenseType";
    internal const string XE_LICENSE_VALIDITY = "LicenseValidity";
    internal const string XE_BUILD_TYPE = "BuildType";
    internal const string XE_LICENSE_CODE = "LicenseCode";
    internal const string XE_PRODUCT = "Product";
    internal const string XE_END_DATE = "EndDate";
    internal const string XE_ACT_DATE = "ActivationDate";
    internal const string XE_ACTIVATION_CODE = "ActivationCode";
    /// <summary>
    /// The stored element is named DeviceID, matching SubscriptionInfo.DeviceID, while the request
    /// message uses IDCode (XE_IDCODE).
    /// </summary>
    internal const string XE_ID_CODE = "DeviceID";
    internal const string XE_COMPANY_NAME = "CompanyName";
    internal const string XE_PARENT_LICENSE_CODE = "ParentLicenseCode";
    internal const string XE_PARENT_END_DATE = "ParentEndDate";
    internal const string XE_RENEWAL_COUNT = "RenewalCount";
    internal const string XE_PARENT_RENEWAL_COUNT = "ParentRenewalCount";
    /// <summary>
    /// Matches SubscriptionInfo.DaysLeft, which is computed from the clock on each read.
    /// </summary>
    internal const string XE_DAYS_LEFT = "DaysLeft";

    // For serialize machine info
    internal const string XE_SUBSCRIPTION_REQUEST = "SubscriptionRequest";
    /// <summary>
    /// These names match the literals that ActivationInformation uses when building the request
    /// XDocument.
    /// </summary>
    internal const string XE_IDCODE = "IDCode";
    internal const string XE_CRS_INFO = "CRSInfo";
    internal const string XE_EDITION = "Edition";
    internal const string XE_SOFTWARE_VERSION = "SoftwareVersion";
    internal const string XE_DB_VERSION = "DatabaseVersion";
    internal const string XE_CLIENT_INFO = "ClientInfo";
    internal const string XE_LOCAL_TIME = "LocalTime";
    internal const string XE_COMPUTER_NAME = "ComputerName";
    internal const string XE_PLATFORM_OS = "PlatformOS";
    internal const string XE_IP_ADDRESS = "IpAddress";
    internal const string XE_MAC_ADDRESS = "MacAddress";
    internal const string XE_DEVICE_TYPE = "DeviceType";
    internal const string XE_MODEL_NAME = "ModelName";
    internal const string XE_EXTRA = "Extra";

    internal const string XE_PARENT_PRODUCT = "ParentProduct";
    internal const string XE_INTERNAL_LICENSE_TYPE = "InternalLicenseType";

    // Element attribute
    internal const string XA_ACTION = "Action";
    internal const string XA_SALT = "S";

    internal const string XA_HASH = "H";
    /// <summary>
    /// The same URI that ActivationInformation declares literally for the xsi prefix.
    /// </summary>
    internal const string XNAMESPACE_XSI = "http://www.w3.org/2001/XMLSchema-instance";
    internal const string XSI = "xsi";

    internal const string NOT_AVAILABLE = "N/A";

    /// <summary>
    /// HashLibrary.Valid recomputes with whatever iterations and size it is given, so a hash
    /// matches only when these values are the same as when it was made. Stored as Base64, 64 bytes
    /// become 88 characters and the 32-byte salt becomes 44.
    /// </summary>
    internal const int HASH_ITERATION = 7500;
    internal const int HASH_BYTE_SIZE = 64;
    internal const int SALT_BYTE_SIZE = 32;

    /// <summary>
    /// Days after EndDate during which SubscriptionInfo reports GRACE. UpdateDaysLeft rejects
    /// counts below minus this value.
    /// </summary>
    internal const int GRACE_PERIOD_LENGTH = 30;

    internal const string KEY_ID_CODE = "IDCode";
    internal const string KEY_LICENSE_CODE = "LicenseCode";
    internal const string KEY_PARENT_LICENSE_CODE = "ParentLicenseCode";
    internal const string KEY_ORGANISATION = "Organisation";
    internal const string KEY_COMPLETE_ACT_CODE = "CompleteActivationCode";
    internal const string KEY_DATABASE_VERSION = "DatabaseVersion";
    internal const string KEY_SOFTWARE_VERSION = "SoftwareVersion";
    internal const string KEY_MODELNAME = "ModelName";
    internal const string KEY_COMPUTER_NAME = "ComputerName";
    internal const string KEY_ENDDATE = "EndDate";
    internal const string KEY_PLATFORM = "Platform";
    internal const string KEY_DEVICETYPE = "DeviceType";

    // SLC Error code
    public const int SLC_ERROR_CLIENT_ALREADY_REGISTERED = 1707;
    public const int SLC_ERROR_CLIENT_NOT_FOUND_RENEW = 1711;
    public const int SLC_ERROR_CLIENT_NOT_FOUND_UPDATE = 1712;
    public const int SLC_ERROR_CLIENT_RENEW_COMPUTERNAME_MISMATCH = 1732;
}
