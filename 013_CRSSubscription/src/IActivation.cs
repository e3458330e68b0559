using System;
using System.Threading.Tasks;
using com.fennozo.Gateway;
using com.fennozo.CRSGlobals;
using System.Net.Http.Headers;

namespace com.fennozo.CRSSubscription
{
    /// <summary>
    /// Every member has an explicit value and the values are not contiguous, so members can be
    /// added or reordered without shifting other codes. All values here are far below 20001, so
    /// they never collide with CRSSubscriptionErrors.
    /// </summary>
    public enum SubscriptionServiceErrors
    {
        RENEWAL_PROHIBITED = 326,
        LICENSECODE_IN_USE = 374,
        /// <summary>
        /// The three LICENSECODE_IN_USE members are separate codes with different values, so a
        /// check for one of them does not match the others.
        /// </summary>
        LICENSECODE_IN_USE2 = 375,
        LICENSECODE_IN_USE3 = 391,
        UNKNOWN_LICENSECODE = 1104,
        SITELICENSECLIENT_ALREADY_REGISTERED_NO_MAX_LIMIT = 1707,
        SITELICENSECLIENT_ALREADY_REGISTERED_MAX_LIMIT_REACHED = 1708,
        SITELICENSECLIENT_NOT_REGISTERED_MAX_LIMIT_REACHED = 1709,
        SITELICENSECLIENT_NOT_REGISTERED_RESET = 1710,
        SITELICENSECLIENT_NOT_REGISTERED_RENEWAL = 1711,
        SITELICENSECLIENT_NOT_REGISTERED_UPDATE = 1712,
        NEWSUBSCRIPTION_INVALID_SOFTWARE_VERSION = 1715,
        RENEWSUBSCRIPTION_INVALID_SOFTWARE_VERSION = 1716,
        LICENSECODE_EXPIRED = 1726,
        SITELICENSECLIENT_RENEW_COMPUTER_MISMATCH = 1732,
        SITELICENSECLIENT_UPDATE_COMPUTER_MISMATCH = 1733,
        SITELICENSECLIENT_LICENSETYPE_MISMATCH = 1739,
    };

    /// <summary>
    /// These codes run in sequence from 20001, a range kept apart from SubscriptionServiceErrors so
    /// both sets can share one int return value. A new member should continue after the highest
    /// value, 20058.
    /// </summary>
    public enum CRSSubscriptionErrors
    {
        /// <summary>
        /// Error when Save method fails to write to the data store because the subscriptionInfo is null(not yet initialized or has no values)
        /// </summary>
        SIXW_WSI_SUBSCRIPTIONINFO_NULL = 20001,
        /// <summary>
        /// Unable to Save method to create an xml document for serialization of subscription info
        /// </summary>
        SIXW_WSI_CREATE_XML_DOC_ERROR = 20002,
        /// <summary>
        /// Error when Save method fails to write to the data store because the subscription file path is empty
        /// </summary>
        SIXW_WSI_EMPTY_SUBSCRIPTION_FILE_PATH = 20003,
        /// <summary>
        /// Error when Save method fails to write to the data store because an underlying Exception occurred
        /// </summary>
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_ERROR = 20004,
        /// <summary>
        /// Error in Save subscription method not able to write or update to storage
        /// </summary>
        SIXW_VS_EMPTY_INFO_SETTINGS = 20005,
        SIXW_VS_EMPTY_DIR_PATH = 20006,
        SIXW_VS_EMPTY_FILE_NAME = 20007,
        SIXW_VS_DIR_DOESNOT_EXIST = 20008,
        /// <summary>
        /// Error where a empty license code was passed when validiting single seat license type
        /// </summary>
        ACT_CCAC_EMPTY_ACTIVATION_CODE = 20009,
        ACT_CCAC_EMPTY_SECURITY_KEY = 20010,
        /// <summary>
        /// Error where a invalid site online activation was detected should use AS_ACT_ONLINE_INVALID_SITE_ACTIVATION instead
        /// </summary>
        AS_ASOFL_INVALID_SITE_ACTVIATION = 20011, 
        /// <summary>
        /// Error sent by Activate method where a validation to site license and online license type missed!
        /// </summary>
        AS_ACT_ONLINE_INVALID_SITE_ACTIVATION = 20012,
        /// <summary>
        /// Error in Activate mnethod where a checking for Source type missed!
        /// </summary>
        AS_ACT_INVALID_SOURCE = 20013,
        /// <summary>
        /// Error sent when parsing ActivationServiceResponse but where the ActStatusCode is not SUCCESS
        /// </summary>
        AS_SSR_NOT_SUCCESS_RESPONSE = 20014,
        /// <summary>
        /// Throws a general error when response is success but responding information is null
        /// </summary>
        AS_SSR_GENERAL_FAILURE = 20015,
        /// <summary>
        /// UpdatedHasPreconfig and Activate metho sent error when manager settings is null
        /// </summary>
        ACT_SA_SUBSCRIPTIONINFO_NULL = 20016,
        ACT_SA_UNKNOWN_LICENSE_TYPE = 20017,
        ACT_SA_UNKNOWN_LICENSE_STATUS = 20018,
        /// <summary>
        /// Activate method has detected an unknown license type all ctiviation response should explicitly inform if it is a SITE or SINGLE SEAT
        /// </summary>
        ACT_SA_DEFAULT_LICENSE_TYPE = 20019,
        /// <summary>
        /// Activate method has detected an empty license code
        /// </summary>
        ACT_SA_SITE_EMPTY_LICENSE_CODE = 20020,
        /// <summary>
        /// Activate method has detected an empty activation code
        /// </summary>
        ACT_SA_SITE_EMPTY_ACTIVATION_CODE = 20021,
        /// <summary>
        /// Activate method has detected an empty end date
        /// </summary>
        ACT_SA_SITE_EMPTY_END_DATE = 20022,
        /// <summary>
        /// Activate method has detected an empty device id
        /// </summary>
        ACT_SA_SITE_EMPTY_DEVICEID = 20023,
        /// <summary>
        /// Activate method has detected an unequal site activation code
        /// </summary>
        ACT_SA_SITE_ACTIVATION_CODE_NOT_EQUAL = 20024,
        /// <summary>
        /// Activate method has detected an empty id code parameter, used when setting the ckeck site activation code.
        /// When the site is a older version it uses the id code instead as comaparison
        /// </summary>
        ACT_SA_EMPTY_ID_CODE_PARAM = 20025,
        /// <summary>
        /// Activate method has detected an unequal id code
        /// </summary>
        ACT_SA_ID_CODE_NOT_EQUAL = 20026,
        /// <summary>
        /// Activate method has detected an end date that is expired
        /// </summary>
        ACT_SA_ENDDATE_IS_EXPIRED = 20027,
        /// <summary>
        /// Activate method has detrected an invalid activation date
        /// </summary>
        ACT_SA_INVALID_ACTIVATION_DATE = 20028,
        /// <summary>
        /// Activate method sent errro when the store source does not exist
        /// </summary>
        ACT_SA_SOURCE_DOESNOT_EXIST = 20029,
        ACT_SA_INVALID_INFO_FILE_OBJECT = 20030,
        ACT_SA_EMPTY_SETTINGS_OBJECT = 20031,
        SI_UDL_DAYSLEFT_GREATERTHAN_SUBCRIPTIONDAYSLEFT = 20032,
        SI_UDL_DAYSLEFT_BELOW_ZERO = 20033,
        /// <summary>
        /// ReadSubscriptionInfo detected that the file is compromised is now undable for the db file to be updated!
        /// </summary>
        SIXR_RSI_FILE_IS_COMPROMISED = 20034,
        SIXR_RSI_READ_SUBSCRIPTION_FILE_ERROR = 20035,
        SIXR_IC_READ_SUBSCRIPTION_FILE_ERROR = 20036,
        ACT_SA_SUBSCRIPTION_INFO_COMPROMISED = 20037,
        /// <summary>
        /// Renew method detected an invalid source type
        /// </summary>
        AS_REN_INVALID_SOURCE = 20038,
        /// <summary>
        /// Renew method detected that site licensing is not yet activated
        /// </summary>
        AS_REN_ONLINE_INVALID_SITE_ACTIVATION = 20039,
        AS_RES_INVALID_SOURCE = 20040,
        AS_RES_ONLINE_REMOVAL_CODE_NOT_EQUAL = 20041,
        SIXR_REMSI_UNABLE_TO_REMOVE_SUBSCRIPTION_FILE = 20042,
        /// <summary>
        /// Reset methos detected an error when parsing UnRegisterClientInfo response but not equal to SUCCESS
        /// </summary>
        ACT_UCI_NOT_SUCCESS_RESPONSE = 20043,
        /// <summary>
        /// Reset methos detected an error when parsing UnRegisterClientInfo response is null
        /// </summary>
        ACT_UCI_GENERAL_FAILURE = 20044,
        SIXR_VS_SETTINGS_NULL = 20045,
        SIXR_VS_EMPTY_FILE_NAME = 20046,
        /// <summary>
        /// Repored by ValidateStore method when the settings directory is not found, most likely no activation
        /// </summary>        
        SIXR_VS_SETTINGS_DIRECTORY_NOT_FOUND = 20047,
        SIXR_VS_SUBSCRIPTION_FILE_NOT_FOUND = 20048,
        AS_VSAC_EMPTY_COMPANY_NAME = 20049,
        SIXR_IC_UNABLE_TO_REMOVE_SUBSCRIPTION_FILE = 20050,
        SIXR_IC_READ_SUBSCRIPTION_FILE_SETTINGS_ERROR = 20051,
        /// <summary>
        /// Each of these save-failure members has its own value after 20004, so the exact code, not
        /// just the SIXW_WSI prefix, tells them apart.
        /// </summary>
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_UA_EX = 20052,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_AN_EX = 20053,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_A_EX = 20054,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_PTL_EX = 20055,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_DNF_EX = 20056,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_IO_EX = 20057,
        SIXW_WSI_SAVE_SUBSCRIPTION_FILE_NS_EX = 20058,
    }

    /// <summary>
    /// XML is 0, so a field of this type that is never assigned reads as XML.
    /// </summary>
    public enum SubscriptionServicReplyContentType
    {
        CONTENT_TYPE_XML = 0,
        CONTENT_TYPE_JSON = 1,
    }

    /// <summary>
    /// UNKNOWN is 0, so a device type that is never assigned reads as UNKNOWN rather than as a real
    /// device.
    /// </summary>
    public enum DeviceType
    {    
        /// <summary>
        /// the device type is unknown
        /// </summary>
        UNKNOWN = 0,

        /// <summary>
        /// the device type is a tablet
        /// </summary>
        TABLET = 1,

        /// <summary>
        /// the device type is a mobile phone
        /// </summary>
        MOBILEPHONE = 2,

        /// <summary>
        /// the device type is a desktop computer
        /// </summary>
        DESKTOP = 3,

    }

    /// <summary>
    /// OFFLINE is 0, so a Source that is never assigned means offline activation.
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// activate the subscription offline
        /// </summary>
        OFFLINE = 0,
        /// <summary>
        /// activate the subscription online
        /// </summary>
        ONLINE = 1,
    }

    //OS VERSION
    public enum PlatformOS
    {
        /// <summary>
        /// the platform os is unknown
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// the platform os is windows
        /// </summary>
        WINDOWS = 1,

        /// <summary>
        /// the platform os is android
        /// </summary>
        ANDROID = 2,

        /// <summary>
        /// the platform os is ios
        /// </summary>
        IOS = 3,

        /// <summary>
        /// the platform os is online, platform is use for source online
        /// </summary>
        ONLINE = 6,

        /// <summary>
        /// the platform os is a newer windows
        /// </summary>
        WINDOWS_NEWER = 8,
    }

    /// <summary>
    /// UNKNOWN is 0, so a license type left unset is neither SINGLESEAT nor SITE and has to be
    /// handled as its own case.
    /// </summary>
    public enum LicenseType
    {
        UNKNOWN = 0,
        SINGLESEAT = 1,
        SITE = 2
    }

    /// <summary>
    /// UNKNOWN is 0, so a validity left unset is not taken as ACTIVE.
    /// </summary>
    public enum LicenseValidity
    {
        UNKNOWN = 0,
        ACTIVE = 1,
        EXPIRED = 2,
        GRACE = 3
    }

    /// <summary>
    /// Activate, Renew, Reset, LoadSubscriptionInfo and the client-info calls report their outcome
    /// as a plain int rather than an enum. Callers compare that int with the values in the enums
    /// above.
    /// </summary>
    public interface IActivation
    {
        bool BypassSystemProxy { get; }
        ProxyGateway CRSActivationGateway { get; }
        /// <summary>
        /// Source is the only settable member, so one instance can be switched between online and
        /// offline use.
        /// </summary>
        Source Source { get; set; }
        ISubscriptionInfoSettings StoreSettings { get; }
        SubscriptionInfo SubscriptionInfo { get; }
        Task<int> Activate(ActivationInformation activationInfo);
        Task<bool> ActiveExtranetStatus(ActivationInformation activationInfo);
        Task<bool> UpdatedHasPreConfigAsync(ActivationInformation activationInfo);
        string CalculateRemovalCode();
        bool CanActivateSiteLicenseActivation(ActivationInformation activationInfo);
        AuthenticationHeaderValue CreateGatewayAuthentication();
        Task ForceRemoveSubscriptionInfo();
        string GenerateCompleteLicenseCode(string licenseCode);
        int GetExpirationDays();
        Task<StringResult> GetIdCode();
        Task<StringResult> GetLicenseCode();
        bool IsRetryError(int error);
        /// <summary>
        /// The code is nullable, so an implementation has to accept null as well as any int.
        /// </summary>
        bool IsSubscriptionServiceError(int? error);
        Task<bool> IsSubscriptionServiceReachable();
        Task<int> LoadSubscriptionInfo();
        Task<int> Renew(ActivationInformation activationInfo);
        Task<int> Reset(ActivationInformation activationInfo);
        Task<Result> ShouldActivate(string identificationCode);
        Task<int> CreateClientInfo(ActivationInformation activationInfo);
        /// <summary>
        /// actionIsExternalSet is optional, and C# bakes the false default into each caller when it
        /// is compiled. Changing the default only takes effect once those callers are rebuilt.
        /// </summary>
        Task<int> UpdateClientInfo(ActivationInformation activationInfo, Boolean actionIsExternalSet = false);
        bool validActivationCodeFormat(String activationCode);
        bool ValidLicenseCode(string licenseCodeToValidate);
        bool WillEndWithin30Days();
    }
}
