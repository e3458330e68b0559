using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants;
using Enums = com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.Gateway;
using com.fennozo.CRSSubscription.Extensions;
using System.Threading.Tasks;
using Microsoft.Extensions.Http;

namespace com.fennozo.CRSSubscription
{
    /// <summary>
    /// Callers set Source, StoreSettings and CRSActivationGateway before running operations, and
    /// the network paths also need the IHttpClientFactory passed to the second constructor. Error
    /// codes from several sources share one int, where 0 means success: values read from the
    /// service reply, CRSSubscriptionErrors members, HTTP-status based codes and the private Errors
    /// enum below.
    /// </summary>
    public class Activation : IActivation
    {
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public Source Source
        {
            // OFFLINE and ONLINE select the branch taken in ActivateAsync, RenewAsync and
            // ResetAsync, and any other value returns an error code there. validSiteActivationCode
            // and CanActivateSiteLicenseActivation also read it, so it must be set before they
            // run.
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Request data for the operation in progress. setActivationInfo replaces it at the start
        /// of Activate, Renew, Reset and the status checks, and step 4 of ShouldActivate replaces
        /// it too. calculateActivationCode reads its BuildType and extractMachineCodeFromIDCode its
        /// IDCode, so it must be non-null before any code is calculated.
        /// </summary>
        private ActivationInformation _activationInfo;

        private Source _source;

        /// <summary>
        /// Handed to SubscriptionInfoFactory.Make whenever this class creates a SubscriptionInfo.
        /// When it is null, ShouldActivate reports an error and GetLicenseCode and GetIdCode return
        /// an empty result.
        /// </summary>
        private ISubscriptionInfoSettings _storeSettings;

        /// <summary>
        /// Gets or sets the store settings.
        /// </summary>
        /// <value>The store settings.</value>
        public ISubscriptionInfoSettings StoreSettings
        {
            // Must be set before any operation that creates or loads a SubscriptionInfo, including
            // the site-code check, which creates its candidate record from it.
            get { return _storeSettings; }
            set { _storeSettings = value; }
        }

        /// <summary>
        /// Set only by the second constructor. sendSubscriptionServiceRequest and UpdateClientInfo
        /// build their HttpClient from it through CreateClientWithProxy, while
        /// IsSubscriptionServiceReachable builds its own client.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;

        /// <summary>
        /// Default constructor for Activation.
        /// </summary>
        public Activation()
        {
        }

        /// <summary>
        /// Constructor that accepts an IHttpClientFactory.
        /// </summary>
        /// <param name="httpClientFactory">The HttpClientFactory used to create the HTTP clients</param>
        public Activation(IHttpClientFactory httpClientFactory)
        {
            // A null factory is rejected here at construction time, not on the first request.
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        /// <summary>
        /// Last parsed service reply. sendSubscriptionServiceRequest overwrites it after a
        /// successful HTTP response, and callers read its SubscriptionInfo right after a zero
        /// result. validSiteActivationCode and IsSubscriptionServiceError also read it, so it can
        /// still hold data from an earlier request.
        /// </summary>
        private SubscriptionServiceReply _onlineSubscriptionServiceReply;

        /// <summary>
        /// When GetGatewayAddress returns a blank address, the service is called directly at the
        /// configured base address; otherwise requests go to the gateway's proxy path with Basic
        /// credentials. The request helpers call it inside their try blocks, so a missing gateway
        /// ends in their failure result.
        /// </summary>
        ProxyGateway _crsActivationGateway;
        /// <summary>
        /// Gets or sets the CRS activation gateway.
        /// </summary>
        /// <value>The CRS activation gateway.</value>
        public ProxyGateway CRSActivationGateway
        {
            get { return _crsActivationGateway; }
            set { _crsActivationGateway = value; }
        }

        /// <summary>
        /// Luhn check-digit helper. Walking from the rightmost digit, it doubles every second digit
        /// starting with the rightmost and subtracts 9 from any doubled value above 9; the check
        /// digit is what brings the sum to a multiple of 10. ValidLicenseCode uses the span
        /// overload.
        /// </summary>
        private static class LuhnAlgorithm
        {
            /// <summary>
            /// Digits are taken by repeated modulo and division by 10, so leading zeros of the
            /// digit string are lost, and zero or negative input returns 0. For 1234567 the doubled
            /// digits 7, 5, 3 and 1 contribute 5, 1, 6 and 2, and the others contribute 6, 4 and 2,
            /// giving 26 and check digit 4.
            /// </summary>
            public static int GetCheckDigit(int number)
            {
                int sum = 0;
                bool doubleIt = true;

                while (number > 0)
                {
                    int digit = number % 10;
                    if (doubleIt)
                    {
                        digit *= 2;
                        if (digit > 9)
                            digit -= 9;
                    }
                    sum += digit;
                    doubleIt = !doubleIt;
                    number /= 10;
                }
                // The outer modulo turns a sum that already ends in 0 into 0 instead of 10: a sum
                // of 26 gives 4, and a sum of 30 gives 0.
                return (10 - sum % 10) % 10;
            }

            /// <summary>
            /// The same calculation over a character span, indexed from its last character, so
            /// leading zeros are kept; "1234567" also yields 4.
            /// </summary>
            public static int GetCheckDigit(ReadOnlySpan<char> digits)
            {
                int sum = 0;
                bool doubleIt = true;

                for (int i = digits.Length - 1; i >= 0; i--)
                {
                    // Each character is parsed on its own, so any non-digit throws FormatException
                    // to the caller.
                    var digit = int.Parse(digits[i].ToString(), provider: System.Globalization.CultureInfo.InvariantCulture);
                    if (doubleIt)
                    {
                        digit *= 2;
                        if (digit > 9)
                            digit -= 9;
                    }
                    sum += digit;
                    doubleIt = !doubleIt;
                }
                return (10 - sum % 10) % 10;
            }
        }

        /// <summary>
        /// Current licence record. ActivateAsync, validSiteActivationCode (on success),
        /// LoadSubscriptionInfo and ShouldActivate replace it. RenewAsync, ResetAsync,
        /// calculateActivationCode and removeInfo read or change the existing object, so they need
        /// it loaded first.
        /// </summary>
        private SubscriptionInfo _subscriptionInfo;

        /// <summary>
        /// Gets the subscription info.
        /// </summary>
        /// <value>The subscription info.</value>
        public SubscriptionInfo SubscriptionInfo
        {
            // Callers can only read it; only the methods of this class replace the record.
            get { return _subscriptionInfo; }
        }

        /// <summary>
        /// When true, IsSubscriptionServiceReachable turns off the proxy on the handler it creates.
        /// </summary>
        private bool _bypassSystemProxy;

        /// <summary>
        /// Gets or sets a value indicating whether the system proxy should be bypassed or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if bypass system proxy; otherwise, <c>false</c>.
        /// </value>
        public bool BypassSystemProxy
        {
            get { return _bypassSystemProxy; }
            set { _bypassSystemProxy = value; }
        }

        /// <summary>
        /// Posts the XML from _activationInfo.GenerateActivationInfoXML() to the
        /// SubscriptionRequest endpoint and parses the reply into _onlineSubscriptionServiceReply.
        /// It returns 0 when the HTTP call succeeds and the reply carries no error, the reply's own
        /// error value when it has one, a status-based code for a non-success status, and the
        /// general-failure code for any exception.
        /// </summary>
        private async Task<int> sendSubscriptionServiceRequest()
        {
            int error = 0;
            HttpResponseMessage response = null;

            // The client is disposed when the request finishes, whichever branch ran.
            using (HttpClient subscriptionServiceClient = _httpClientFactory.CreateClientWithProxy())
            {
                try
                {
                    // A blank gateway address means the service is called directly at the
                    // configured address.
                    if (string.IsNullOrWhiteSpace(CRSActivationGateway.GetGatewayAddress()))
                    {
                        // The trailing slash on the base address is required: without it, the
                        // relative "SubscriptionRequest" would replace the last path segment
                        // instead of being appended to it.
                        subscriptionServiceClient.BaseAddress = new Uri(
                            string.Format("{0}/{1}", AppConfiguration.Instance.SubscriptionServiceBaseAddress,
                                "ExtranetSubscriptionService/SubscriptionService.asmx/"));
                        // The direct service receives the XML URL-encoded, as the value of a form
                        // field named subscriptionXMLRequest.
                        var content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            {"subscriptionXMLRequest", _activationInfo.GenerateActivationInfoXML()}
                        });
                        response = await subscriptionServiceClient.PostAsync("SubscriptionRequest", content);
                    }
                    else
                    {
                        // The gateway route posts to the proxy's SubscriptionService path under
                        // the gateway address, using credentials from CreateGatewayAuthentication.
                        // When that returns null, no Authorization header is sent.
                        subscriptionServiceClient.BaseAddress = new Uri(
                            string.Format("{0}/{1}", CRSActivationGateway.GetGatewayAddress(),
                                "CRSProxyService/SubscriptionService/"));
                        subscriptionServiceClient.DefaultRequestHeaders.Accept.Clear();
                        subscriptionServiceClient.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                        subscriptionServiceClient.DefaultRequestHeaders.Authorization = CreateGatewayAuthentication();

                        // Unlike the direct route, the gateway gets the raw XML as the body, only
                        // labelled with the form content type.
                        var requestContent = new StringContent(
                            _activationInfo.GenerateActivationInfoXML(),
                            Encoding.UTF8,
                            "application/x-www-form-urlencoded");

                        response = await subscriptionServiceClient.PostAsync("SubscriptionRequest", requestContent);
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        string sresult = await response.Content.ReadAsStringAsync() as string;

                        // An empty body cannot be deserialized as XML, so it ends in the catch
                        // below with the general-failure code.
                        sresult = sresult ?? string.Empty;

                        // The body must deserialize as SubscriptionServiceReply. Its error field,
                        // when present, becomes the return value, so a reply error of 0 still
                        // counts as success.
                        XmlSerializer xs = new XmlSerializer(typeof(SubscriptionServiceReply));
                        _onlineSubscriptionServiceReply = xs.Deserialize(
                            new MemoryStream(Encoding.UTF8.GetBytes(sresult))) as SubscriptionServiceReply;

                        if (_onlineSubscriptionServiceReply.error.HasValue)
                        {
                            error = _onlineSubscriptionServiceReply.error.Value;
                        }
                    }
                    else
                    {
                        error = (int)CRSSubscriptionErrors.AS_SSR_NOT_SUCCESS_RESPONSE;
                        // A non-success response is reported as 22000 plus the numeric HTTP
                        // status; for example, 404 becomes 22404 and 503 becomes 22503.
                        error = 22000 + (int)response.StatusCode;
                    }
                }
                catch (Exception)
                {
                    // Network errors, timeouts, deserialization failures and null references all
                    // end up as this one code.
                    error = (int)CRSSubscriptionErrors.AS_SSR_GENERAL_FAILURE;
                }
            }
            return error;
        }

        /// <summary>
        /// Private codes 31001 to 31009, returned as plain ints. Each member name identifies the
        /// method and the check that failed, so a reported number leads back to one branch.
        /// </summary>
        private enum Errors
        {
            ACTIVATION_ACTIVATEASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL = 31001,
            ACTIVATION_ACTIVATEASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL2 = 31002,
            ACTIVATION_RENEWASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL = 31003,
            ACTIVATION_RENEWASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL2 = 31004,
            ACTIVATION_RENEWASYNC_ONLINE_INVALID_SITE_ACTIVATION = 31005,
            ACTIVATION_RESETASYNC_ONLINE_REMOVAL_CODE_NOT_EQUAL = 31006,
            ACTIVATION_RESETASYNC_INVALID_SOURCE = 31007,
            ACTIVATION_VALIDSITEACTIVATIONCODE_EMPTY_COMPANY_NAME = 31008,
            ACTIVATION_ACTIVATEASYNC_INVALID_OFFLINE_SITE_CODE = 31009,
        }

        /// <summary>
        /// Activate the specified activationInfo.
        /// </summary>
        /// <param name="activationInfo">
        /// Activation information.
        /// </param>
        public async Task<int> Activate(ActivationInformation activationInfo)
        {
            // Runs the activation with request action "new" and saves the record only when
            // ActivateAsync returned 0, so a failed activation saves nothing.
            int error = 0;

            setActivationInfo(activationInfo, "new");

            error = await ActivateAsync();

            if (error == 0)
            {
                error = await saveInfo();
            }

            return error;
        }

        /// <summary>
        /// Builds or updates _subscriptionInfo for the chosen source and checks the activation
        /// code. Offline, a site-licence input is decoded from the code itself, while a single-seat
        /// input is rebuilt from the typed fields and its calculated code must equal the typed one.
        /// Online, the service reply supplies the product, end date, renewal count, licence type
        /// and reference code.
        /// </summary>
        private async Task<int> ActivateAsync()
        {
            int error = 0;

            var activationCode = string.Empty;

            switch (_source)
            {
                case Source.OFFLINE:
                    // A blank licence code together with an organisation and an activation code
                    // marks a site licence typed in offline.
                    if (isSiteLicence())
                    {
                        // On success, validSiteActivationCode installs a new _subscriptionInfo
                        // decoded from the code, and CalculateCompleteActivationCode then reads
                        // that record. The calculated code is stored without a further comparison
                        // against the typed one.
                        if (validSiteActivationCode(_activationInfo.Organisation,
                            _activationInfo.CompleteActivationCode, _activationInfo.Product))
                        {
                            error = CalculateCompleteActivationCode(out activationCode);
                            if (error == 0)
                            {
                                _subscriptionInfo.ActivationCode = activationCode;
                            }
                        }
                        else
                        {
                            error = (int)Errors.ACTIVATION_ACTIVATEASYNC_INVALID_OFFLINE_SITE_CODE;
                        }
                    }
                    else
                    {
                        // A fresh record is built from the typed fields before the code is
                        // calculated, because calculateActivationCode reads the licence code,
                        // product, end date and renewal count from _subscriptionInfo.
                        _subscriptionInfo = SubscriptionInfoFactory.Make(StoreSettings);

                        _subscriptionInfo.LicenseCode = _activationInfo.LicenseCode;
                        _subscriptionInfo.LicenseType = LicenseType.SINGLESEAT;
                        _subscriptionInfo.DeviceID = _activationInfo.IDCode;
                        _subscriptionInfo.Product = _activationInfo.Product;
                        // The end date is moved to 23:59:59 of its day, so the licence covers the
                        // whole last day. The code itself uses only day, month and year, so the
                        // time does not change it.
                        _subscriptionInfo.EndDate =
                            new DateTime(_activationInfo.EndDate.Year, _activationInfo.EndDate.Month,
                                _activationInfo.EndDate.Day, 23, 59, 59);
                        _subscriptionInfo.RenewalCount = _activationInfo.RenewalCount;

                        error = CalculateCompleteActivationCode(out activationCode);
                        if (error == 0)
                        {
                            // string.Equals compares ordinally and is case-sensitive. Only a full
                            // match records the code, the full app mode and the activation time.
                            if (_activationInfo.CompleteActivationCode.Equals(activationCode))
                            {
                                _subscriptionInfo.ActivationCode = activationCode;
                                _subscriptionInfo.AppMode = AppMode.APPMODE_CRS_FULL;
                                _subscriptionInfo.ActivationDate = DateTime.Now;
                            }
                            else
                            {
                                error = (int)Errors.ACTIVATION_ACTIVATEASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL;
                            }
                        }
                    }
                    break;
                case Source.ONLINE:
                    // Online activation asks the service first, and nothing local is built unless
                    // the request returned 0.
                    error = await sendSubscriptionServiceRequest();
                    if (error == 0)
                    {
                        _subscriptionInfo = SubscriptionInfoFactory.Make(StoreSettings);
                        _subscriptionInfo.LicenseCode = _activationInfo.LicenseCode;
                        _subscriptionInfo.DeviceID = _activationInfo.IDCode;
                        // The numeric product ID from the reply is matched against the product
                        // list to get the enum value stored in the record.
                        Product prod = new Product().GetProductList().Find(prodItem => (int)prodItem.PRODUCTID == _onlineSubscriptionServiceReply.SubscriptionInfo.ProductID);
                        _subscriptionInfo.Product = prod.PRODUCTID;
                        _subscriptionInfo.EndDate =
                            new DateTime(_onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Year,
                                _onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Month,
                                _onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Day, 23, 59, 59);
                        _subscriptionInfo.RenewalCount =
                            Convert.ToInt32(_onlineSubscriptionServiceReply.SubscriptionInfo.RenewalCounter);

                        // A reply licence type of 0 or below falls back to single seat; a positive
                        // value is cast straight to LicenseType.
                        if (_onlineSubscriptionServiceReply.SubscriptionInfo.LicenseType > 0)
                        {
                            _subscriptionInfo.LicenseType =
                                (LicenseType)_onlineSubscriptionServiceReply.SubscriptionInfo.LicenseType;
                        }
                        else
                        {
                            _subscriptionInfo.LicenseType = LicenseType.SINGLESEAT;
                        }

                        // Site license activation
                        if (!string.IsNullOrEmpty(
                                _onlineSubscriptionServiceReply.SubscriptionInfo.CompanyName))
                        {
                            _subscriptionInfo.CompanyName =
                                _onlineSubscriptionServiceReply.SubscriptionInfo.CompanyName;
                        }

                        // Has config file preset
                        _subscriptionInfo.HasPreConfig =
                            _onlineSubscriptionServiceReply.SubscriptionInfo.HasPreConfig;

                        // Single-seat replies are verified by recomputing the code, site replies
                        // by decoding the returned code.
                        switch (_subscriptionInfo.LicenseType)
                        {
                            case LicenseType.SINGLESEAT:
                                error = CalculateCompleteActivationCode(out activationCode);
                                if (error == 0)
                                {
                                    // The reply's code is the reference here, so any difference in
                                    // ID code, licence code, product, end date or renewal count
                                    // from what the service used yields the NOT_EQUAL2 code.
                                    if (_onlineSubscriptionServiceReply.SubscriptionInfo.ActivationCode.Equals(
                                            activationCode))
                                    {
                                        _subscriptionInfo.ActivationCode = activationCode;
                                        _subscriptionInfo.AppMode = AppMode.APPMODE_CRS_FULL;
                                        _subscriptionInfo.ActivationDate = DateTime.Now;
                                    }
                                    else
                                    {
                                        error = (int)Errors.ACTIVATION_ACTIVATEASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL2;
                                    }
                                }
                                break;
                            case LicenseType.SITE:
                                // The site code is decoded against the company name and product ID
                                // from the reply. On success, _subscriptionInfo is replaced by the
                                // decoded record, so the fields set above do not carry over,
                                // except HasPreConfig, which validSiteActivationCode copies.
                                if (validSiteActivationCode(_onlineSubscriptionServiceReply.SubscriptionInfo.CompanyName,
                                        _onlineSubscriptionServiceReply.SubscriptionInfo.ActivationCode,
                                        (Enums.CRSProduct)
                                            _onlineSubscriptionServiceReply.SubscriptionInfo.ProductID))
                                {
                                    error = CalculateCompleteActivationCode(out activationCode);
                                    if (error == 0)
                                    {
                                        _subscriptionInfo.ActivationCode = activationCode;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                default:
                    // Reached for any source other than OFFLINE or ONLINE.
                    error = (int)CRSSubscriptionErrors.AS_ACT_INVALID_SOURCE;
                    break;
            }
            return error;
        }

        /// <summary>
        /// Determines whether this instance is site licence.
        /// </summary>
        /// <returns><c>true</c> if this instance is site licence; otherwise, <c>false</c>.</returns>
        private bool isSiteLicence()
        {
            // A site licence is recognised purely from its inputs: no licence code, but an
            // organisation and a complete activation code. Whitespace-only values count as
            // missing.
            return string.IsNullOrWhiteSpace(_activationInfo.LicenseCode)
                   && !string.IsNullOrWhiteSpace(_activationInfo.Organisation)
                   && !string.IsNullOrWhiteSpace(_activationInfo.CompleteActivationCode);
        }

        /// <summary>
        /// Renew the specified activationInfo.
        /// </summary>
        /// <param name="activationInfo">
        /// Activation information.
        /// </param>
        public async Task<int> Renew(ActivationInformation activationInfo)
        {
            // Same shape as Activate, but with request action "renewal": renew first, then save
            // only on 0.
            int error = 0;

            setActivationInfo(activationInfo, "renewal");

            error = await RenewAsync();

            if (error == 0)
            {
                error = await saveInfo();
            }

            return error;
        }

        /// <summary>
        /// Renews the record already held in _subscriptionInfo. Offline site input is decoded as in
        /// activation, while offline single-seat input overwrites the loaded record's fields and
        /// compares codes. Online, the branch is chosen by the licence type of the loaded record,
        /// not the reply's, so a record must be loaded before Renew is called.
        /// </summary>
        private async Task<int> RenewAsync()
        {
            int error = 0;

            var activationCode = string.Empty;

            switch (_source)
            {
                case Source.OFFLINE:
                    // Unlike in ActivateAsync, a site input that fails decoding falls through to
                    // the single-seat branch below instead of returning a site-specific code.
                    if (isSiteLicence() &&
                        validSiteActivationCode(_activationInfo.Organisation, _activationInfo.CompleteActivationCode,
                            _activationInfo.Product))
                    {
                        error = CalculateCompleteActivationCode(out activationCode);
                        if (error == 0)
                        {
                            _subscriptionInfo.ActivationCode = activationCode;
                        }
                    }
                    else
                    {
                        // The existing record is updated in place, not rebuilt, so fields not set
                        // here, such as CompanyName, keep their loaded values.
                        _subscriptionInfo.LicenseCode = _activationInfo.LicenseCode;
                        _subscriptionInfo.LicenseType = LicenseType.SINGLESEAT;
                        _subscriptionInfo.DeviceID = _activationInfo.IDCode;
                        _subscriptionInfo.Product = _activationInfo.Product;
                        _subscriptionInfo.EndDate =
                            new DateTime(_activationInfo.EndDate.Year, _activationInfo.EndDate.Month,
                                _activationInfo.EndDate.Day, 23, 59, 59);
                        _subscriptionInfo.RenewalCount = _activationInfo.RenewalCount;

                        error = CalculateCompleteActivationCode(out activationCode);
                        if (error == 0)
                        {
                            if (_activationInfo.CompleteActivationCode.Equals(activationCode))
                            {
                                _subscriptionInfo.ActivationCode = activationCode;
                                _subscriptionInfo.AppMode = AppMode.APPMODE_CRS_FULL;
                                _subscriptionInfo.ActivationDate = DateTime.Now;
                            }
                            else
                            {
                                error = (int)Errors.ACTIVATION_RENEWASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL;
                            }
                        }
                    }
                    break;
                case Source.ONLINE:
                    error = await sendSubscriptionServiceRequest();
                    if (error == 0)
                    {
                        switch (_subscriptionInfo.LicenseType)
                        {
                            case LicenseType.SINGLESEAT:
                                // Single-seat renewal takes the new product, end date and renewal
                                // count from the reply before recomputing, because the renewed
                                // code depends on them.
                                Product prod = new Product().GetProductList().Find(prodItem => (int)prodItem.PRODUCTID == _onlineSubscriptionServiceReply.SubscriptionInfo.ProductID);
                                _subscriptionInfo.Product = prod.PRODUCTID;
                                _subscriptionInfo.EndDate =
                                new DateTime(_onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Year,
                                            _onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Month,
                                            _onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate.Day, 23, 59, 59);
                                _subscriptionInfo.RenewalCount =
                                    Convert.ToInt32(_onlineSubscriptionServiceReply.SubscriptionInfo.RenewalCounter);

                                error = CalculateCompleteActivationCode(out activationCode);
                                if (error == 0)
                                {
                                    // On a match only the code and activation date are refreshed;
                                    // app mode and licence type keep their loaded values.
                                    if (_onlineSubscriptionServiceReply.SubscriptionInfo.ActivationCode.Equals(
                                        activationCode))
                                    {
                                        _subscriptionInfo.ActivationCode = activationCode;
                                        _subscriptionInfo.ActivationDate = DateTime.Now;
                                    }
                                    else
                                    {
                                        error = (int)Errors.ACTIVATION_RENEWASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL2;
                                    }
                                }
                                break;
                            case LicenseType.SITE:
                                // A site renewal must decode successfully against the reply's
                                // company name and product; otherwise the invalid-site code is
                                // returned.
                                if (!validSiteActivationCode(
                                        _onlineSubscriptionServiceReply.SubscriptionInfo.CompanyName,
                                        _onlineSubscriptionServiceReply.SubscriptionInfo.ActivationCode,
                                        (Enums.CRSProduct)
                                            _onlineSubscriptionServiceReply.SubscriptionInfo.ProductID))
                                {
                                    error = (int)Errors.ACTIVATION_RENEWASYNC_ONLINE_INVALID_SITE_ACTIVATION;
                                }
                                else
                                {
                                    // For this product, the parent licence's end date, renewal
                                    // count and licence code from the reply are written onto the
                                    // record that validSiteActivationCode has just installed.
                                    if (_activationInfo.Product == Enums.CRSProduct.CRSLimsReportAnalyzer)
                                    {
                                        _subscriptionInfo.ParentEndDate =
                                            new DateTime(
                                                _onlineSubscriptionServiceReply.SubscriptionInfo.ParentNewEndDate.Year,
                                                _onlineSubscriptionServiceReply.SubscriptionInfo.ParentNewEndDate.Month,
                                                _onlineSubscriptionServiceReply.SubscriptionInfo.ParentNewEndDate.Day,
                                                23, 59, 59);
                                        _subscriptionInfo.ParentRenewalCount =
                                            Convert.ToInt32(
                                                _onlineSubscriptionServiceReply.SubscriptionInfo.ParentRenewalCounter);
                                        _subscriptionInfo.ParentLicenseCode =
                                            _onlineSubscriptionServiceReply.SubscriptionInfo.ParentLicenseCode;
                                    }

                                    // The code is recalculated from the decoded record, and
                                    // HasPreConfig is taken from the reply whether or not that
                                    // calculation succeeds.
                                    error = CalculateCompleteActivationCode(out activationCode);
                                    if (error == 0)
                                    {
                                        _subscriptionInfo.ActivationCode = activationCode;
                                        _subscriptionInfo.ActivationDate = DateTime.Now;
                                    }

                                    // Has Pre Config
                                    _subscriptionInfo.HasPreConfig =
                                        _onlineSubscriptionServiceReply.SubscriptionInfo.HasPreConfig;
                                }
                                break;
                        }
                    }
                    break;
                default:
                    // Here an unknown source returns -1 rather than a named code.
                    error = -1;
                    break;
            }
            return error;
        }

        /// <summary>
        /// Resets the specified activationInfo.
        /// </summary>
        /// <param name="activationInfo">
        /// Activation information.
        /// </param>
        public async Task<int> Reset(ActivationInformation activationInfo)
        {
            // Reset removes the local record after the reset request. Besides success, the codes
            // 1710 and 1726 also lead to removal; any other code keeps the record.
            int error = 0;

            setActivationInfo(activationInfo, "reset");

            error = await ResetAsync();

            switch (error)
            {
                case 0:
                case 1710:
                case 1726:
                    error = await removeInfo();
                    break;
            }
            return error;
        }

        /// <summary>
        /// Offline, the removal code computed from the device ID is stored on the loaded record,
        /// which must exist. Online, the service is asked first, and when it returns a non-blank
        /// removal code, that code must equal the locally computed one.
        /// </summary>
        private async Task<int> ResetAsync()
        {
            int error = 0;

            var removalCode = string.Empty;
            Info serviceResponseData = null;

            switch (_source)
            {
                case Source.OFFLINE:
                    removalCode = CalculateRemovalCode();
                    _subscriptionInfo.RemovalCode = removalCode;
                    break;
                case Source.ONLINE:
                    error = await sendSubscriptionServiceRequest();
                    if (error == 0)
                    {
                        serviceResponseData = _onlineSubscriptionServiceReply.SubscriptionInfo;

                        if (serviceResponseData != null)
                        {
                            removalCode = CalculateRemovalCode();
                            // A reply without a removal code skips the comparison and leaves
                            // RemovalCode unchanged.
                            if (!string.IsNullOrWhiteSpace(serviceResponseData.RemovalCode))
                            {
                                if (!removalCode.Equals(serviceResponseData.RemovalCode))
                                {
                                    error = (int)Errors.ACTIVATION_RESETASYNC_ONLINE_REMOVAL_CODE_NOT_EQUAL;
                                }
                                else
                                {
                                    _subscriptionInfo.RemovalCode = serviceResponseData.RemovalCode;
                                }
                            }
                        }
                    }
                    break;
                default:
                    error = (int)Errors.ACTIVATION_RESETASYNC_INVALID_SOURCE;
                    break;
            }
            return error;
        }

        /// <summary>
        /// Updates client's contact info in the subscription web service after modify it on the client's offline data 
        /// </summary>
        /// <returns>Error code</returns>
        public async Task<int> UpdateClientInfo(ActivationInformation activationInfo,
            bool actionIsExternalSet = false)
        {
            // Sends client contact changes with request action "update", unless the caller has set
            // one already (actionIsExternalSet), as CreateClientInfo does with "new". The
            // transport mirrors sendSubscriptionServiceRequest, but the reply goes into a local
            // variable, so _onlineSubscriptionServiceReply and _activationInfo stay as they were,
            // and failures use the ACT_UCI codes.
            int error = 0;
            HttpClientHandler handler = new HttpClientHandler();
            handler.UseProxy = !_bypassSystemProxy;
            HttpResponseMessage response = null;
            SubscriptionServiceReply serviceReply = null;
            string result = string.Empty;

            using (HttpClient subscriptionServiceClient = _httpClientFactory.CreateClientWithProxy())
            {
                if (!actionIsExternalSet)
                {
                    activationInfo.SetRequestAction("update");
                }

                try
                {
                    if (string.IsNullOrWhiteSpace(CRSActivationGateway.GetGatewayAddress()))
                    {
                        subscriptionServiceClient.BaseAddress =
                            new Uri(string.Format("{0}/{1}",
                                AppConfiguration.Instance.SubscriptionServiceBaseAddress,
                                "ExtranetSubscriptionService/SubscriptionService.asmx/"));

                        var content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            {"subscriptionXMLRequest", activationInfo.GenerateActivationInfoXML()}
                        });

                        response = await subscriptionServiceClient.PostAsync("SubscriptionRequest", content);
                    }
                    else
                    {
                        subscriptionServiceClient.BaseAddress = new Uri(
                            string.Format("{0}/{1}", CRSActivationGateway.GetGatewayAddress(),
                                "CRSProxyService/SubscriptionService/"));
                        subscriptionServiceClient.DefaultRequestHeaders.Accept.Clear();
                        subscriptionServiceClient.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                        subscriptionServiceClient.DefaultRequestHeaders.Authorization = CreateGatewayAuthentication();

                        var requestContent = new StringContent(
                            activationInfo.GenerateActivationInfoXML(),
                            Encoding.UTF8,
                            "application/x-www-form-urlencoded");

                        response = await subscriptionServiceClient.PostAsync("SubscriptionRequest", requestContent);
                    }

                    // A reply error value, when present, is returned unchanged; without one the
                    // result is 0.
                    if (response.IsSuccessStatusCode)
                    {
                        result = await response.Content.ReadAsStringAsync();

                        XmlSerializer xs = new XmlSerializer(typeof(SubscriptionServiceReply));
                        serviceReply =
                            xs.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(result))) as
                                SubscriptionServiceReply;

                        if (serviceReply.error.HasValue)
                        {
                            error = serviceReply.error.Value;
                        }
                    }
                    else
                    {
                        error = (int)CRSSubscriptionErrors.ACT_UCI_NOT_SUCCESS_RESPONSE;
                    }
                }
                catch (Exception)
                {
                    error = (int)CRSSubscriptionErrors.ACT_UCI_GENERAL_FAILURE;
                }
            }

            return error;
        }

        /// <summary>
        /// Creates the client info in the subscription web service after modify it on the client's offline data 
        /// </summary>
        /// <returns>Error code</returns>
        public async Task<int> CreateClientInfo(ActivationInformation activationInfo)
        {
            // Stamps "new" and passes true, so UpdateClientInfo keeps that action instead of
            // overwriting it with "update".
            activationInfo.SetRequestAction("new");
            return await UpdateClientInfo(activationInfo, true);
        }

        /// <summary>
        /// Check the active status for the current subscripton extranet data samples
        /// </summary>
        /// <returns>True or False</returns>
        public async Task<bool> ActiveExtranetStatus(ActivationInformation activationInfo)
        {
            // Sets request action "info". The answer depends only on a service reply, so offline
            // sources always get false.
            setActivationInfo(activationInfo, "info");

            return await ActiveExtranetStatusAsync();
        }

        /// <summary>
        /// Updated HasPreConfig status for the current subscripton extranet
        /// </summary>
        /// <returns>True or False</returns>
        public async Task<bool> UpdatedHasPreConfigAsync(ActivationInformation activationInfo)
        {
            // Only an online source contacts the service. It returns true only when the request
            // succeeded and the service's HasPreConfig differs from the loaded record's; the
            // record is then updated and saved. The comparison reads _subscriptionInfo, so a
            // record must be loaded.
            setActivationInfo(activationInfo, "info");
            if (_source == Source.ONLINE)
            {
                if (await sendSubscriptionServiceRequest() == 0 &&
                    _subscriptionInfo.HasPreConfig != _onlineSubscriptionServiceReply.SubscriptionInfo.HasPreConfig)
                {
                    _subscriptionInfo.HasPreConfig = _onlineSubscriptionServiceReply.SubscriptionInfo.HasPreConfig;
                    await _subscriptionInfo.Save();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A subscription counts as active only when the request succeeded, the renewal counter is
        /// above zero, the new end date lies after the current local time and the product ID is
        /// positive. Any other source, or any failed condition, gives false.
        /// </summary>
        private async Task<bool> ActiveExtranetStatusAsync()
        {
            bool activeExtranetSubscription = false;

            switch (_source)
            {
                case Source.ONLINE:
                    int error = await sendSubscriptionServiceRequest();
                    if (error == 0 && _onlineSubscriptionServiceReply.SubscriptionInfo.RenewalCounter > 0
                                   && _onlineSubscriptionServiceReply.SubscriptionInfo.NewEndDate > DateTime.Now
                                   && _onlineSubscriptionServiceReply.SubscriptionInfo.ProductID > 0)
                    {
                        activeExtranetSubscription = true;
                    }
                    break;
            }

            return activeExtranetSubscription;
        }

        /// <summary>
        /// Loads the subscription info.
        /// </summary>
        public async Task<int> LoadSubscriptionInfo()
        {
            // A fresh record is loaded and installed only when Load returns 0, so a failed load
            // keeps the previous record.
            SubscriptionInfo info = SubscriptionInfoFactory.Make(_storeSettings);
            int error = await info.Load();

            if (error == 0)
            {
                _subscriptionInfo = info;
            }

            return error;
        }

        /// <summary>
        /// Removes the subscription info.
        /// </summary>
        private async Task<int> removeInfo()
        {
            // Removes the stored data of the _subscriptionInfo field, not of any local record. A
            // null field raises InvalidOperationException instead of returning an error code, and
            // that exception reaches callers of Reset, ShouldActivate and
            // ForceRemoveSubscriptionInfo.
            var error = 0;

            var subInfo = _subscriptionInfo as SubscriptionInfo;
            if (subInfo != null)
            {
                error = await subInfo.Remove();
            }
            else
            {
                throw new InvalidOperationException("SubscriptionInfo is null");
            }

            return error;
        }

        /// <summary>
        /// Validates an eight character license code
        /// </summary>
        /// <returns>true or false</returns>
        public virtual bool ValidLicenseCode(string licenseCodeToValidate)
        {
            // Accepts exactly eight characters in one of two forms. In the first, the first six
            // digits sum to the number in the last two, as in "12345621", where 1+2+3+4+5+6 = 21.
            // In the second, the first seven digits are followed by their Luhn check digit, as in
            // "12345674". Null, blank or other lengths return false.
            bool ret = false;
            var checkDigit = ushort.MinValue;
            var digit1 = ushort.MinValue;
            var digit2 = ushort.MinValue;
            var digit3 = ushort.MinValue;
            var digit4 = ushort.MinValue;
            var digit5 = ushort.MinValue;
            var digit6 = ushort.MinValue;

            // The license code consist of six digits
            // The sum of the first six digits equals the last two digits
            // Otherwise the last digit is a checkdigit generated according to the Luhn algorithm
            if (!string.IsNullOrWhiteSpace(licenseCodeToValidate))
            {
                // License length must be 8 chars
                if (licenseCodeToValidate.Length == 8)
                {
                    // A slice that fails to parse leaves its value at 0, so a non-digit in the
                    // first six positions just adds nothing to the sum.
                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(6, 2), out var result))
                    {
                        checkDigit = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(0, 1), out result))
                    {
                        digit1 = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(1, 1), out result))
                    {
                        digit2 = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(2, 1), out result))
                    {
                        digit3 = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(3, 1), out result))
                    {
                        digit4 = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(4, 1), out result))
                    {
                        digit5 = result;
                    }

                    if (ushort.TryParse(licenseCodeToValidate.AsSpan(5, 1), out result))
                    {
                        digit6 = result;
                    }

                    int sum = digit1 + digit2 + digit3 + digit4 + digit5 + digit6;

                    // The sum rule applies only to a positive sum; otherwise the Luhn rule below
                    // decides.
                    if (sum == checkDigit && sum > 0)
                    {
                        ret = true;
                    }
                    else
                    {
                        // The Luhn path parses every character strictly, so a non-digit anywhere
                        // throws FormatException instead of returning false.
                        ReadOnlySpan<char> digits = licenseCodeToValidate.AsSpan();

                        int check = int.Parse(digits[^1].ToString(), provider: System.Globalization.CultureInfo.InvariantCulture);

                        // The check digit is computed over the first seven characters and compared
                        // with the eighth.
                        if (LuhnAlgorithm.GetCheckDigit(digits[0..^1]) != check)
                            return ret = false;

                        ret = true;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }


        /// <summary>
        /// Generates the complete license code
        /// </summary>
        /// <returns>The complete license code</returns>
        public virtual string GenerateCompleteLicenseCode(string licenseCode)
        {
            // Appends the decimal digit sum to a six-digit code, so "123456" becomes "12345621". A
            // sum below 10 adds only one character, so "100000" becomes the seven-character
            // "1000001". Blank input, or input not exactly six characters long, returns an empty
            // string, and a non-digit throws FormatException.
            StringBuilder licenseCodeBuilder = new StringBuilder();
            string completeLicenseCode = string.Empty;
            int sum = 0;

            if ((!string.IsNullOrWhiteSpace(licenseCode)) && (licenseCode.Length == 6))
            {
                licenseCodeBuilder.Append(licenseCode);
                foreach (var digit in licenseCode.ToCharArray())
                {
                    sum += int.Parse(digit.ToString());
                }

                licenseCodeBuilder.Append(sum);

                completeLicenseCode = licenseCodeBuilder.ToString();
            }

            return completeLicenseCode;
        }

        /// <summary>
        /// Calculates the complete activation code based on the current subscription info.
        /// </summary>
        /// <returns>
        /// Error code
        /// </returns>
        /// <param name='completeActivationCode'>
        /// Complete activation code.
        /// </param>
        internal virtual int CalculateCompleteActivationCode(out string completeActivationCode)
        {
            // Assembles the 29-character activation code from a 10-digit number made by
            // calculateActivationCode and a 15-character key made by calculateSecurityKey, both
            // read from _subscriptionInfo and _activationInfo as they stand. The steps run in
            // order and stop at the first non-zero error. If any step fails, the unfilled template
            // is returned, so callers must check the error before using the code.
            StringBuilder completeActivationCodeBuilder = new StringBuilder("00000-00000-00000-00000-00000");
            string calculatedActivationCode = string.Empty;
            string securityKey = string.Empty;
            int step = 1;
            int error = 0;
            int numOfSteps = 4;

            completeActivationCode = string.Empty;

            for (; step <= numOfSteps && error == 0; step++)
            {
                switch (step)
                {
                    case 1:
                        error = calculateActivationCode(out calculatedActivationCode);
                        break;
                    case 2:
                        error = calculateSecurityKey(out securityKey);
                        break;
                    case 3:
                        // Empty parts are rejected before assembly, because step 4 indexes ten
                        // characters of one part and fifteen of the other.
                        if (string.IsNullOrWhiteSpace(calculatedActivationCode))
                        {
                            error = (int)CRSSubscriptionErrors.ACT_CCAC_EMPTY_ACTIVATION_CODE;
                        }
                        else if (string.IsNullOrWhiteSpace(securityKey))
                        {
                            error = (int)CRSSubscriptionErrors.ACT_CCAC_EMPTY_SECURITY_KEY;
                        }
                        break;
                    case 4:
                        /*
                         * Assembling of complete activation code.
                         * There are specific indexes that are used
                         * for each letter/digit in the activation code.
                         * Index numbers are the position of the letters
                         * in 0,1,2,3,4,6,7,8,9,10,12,13,14,15,16,18,19,20,
                         * 21,22,24,25,26,27,28.
                         */

                        completeActivationCodeBuilder.Replace('0', securityKey[0], 0, 1);
                        // StringBuilder.Replace with a start index and a count of 1 rewrites only
                        // that position, and each target holds '0' in the template, so every call
                        // places exactly one character. Key characters go to positions 0, 2, 4, 7,
                        // 8, 9, 12, 13, 15, 16, 19, 21, 24, 26 and 28, activation digits to the
                        // other ten non-dash positions, and the dashes at 5, 11, 17 and 23 stay.
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[0], 1, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[1], 2, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[1], 3, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[2], 4, 1);

                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[2], 6, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[3], 7, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[4], 8, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[5], 9, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[3], 10, 1);

                        completeActivationCodeBuilder.Replace('0', securityKey[6], 12, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[7], 13, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[4], 14, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[8], 15, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[9], 16, 1);

                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[5], 18, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[10], 19, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[6], 20, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[11], 21, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[7], 22, 1);

                        completeActivationCodeBuilder.Replace('0', securityKey[12], 24, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[8], 25, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[13], 26, 1);
                        completeActivationCodeBuilder.Replace('0', calculatedActivationCode[9], 27, 1);
                        completeActivationCodeBuilder.Replace('0', securityKey[14], 28, 1);

                        break;
                }
            }

            completeActivationCode = completeActivationCodeBuilder.ToString();

            return error;
        }

        /// <summary>
        /// Calculates the removal code.
        /// </summary>
        /// <returns>The removal code.</returns>
        public virtual string CalculateRemovalCode()
        {
            // Derives a dashed removal code from the device ID. Each digit in the five
            // five-character groups is shifted by an amount that depends on its group and
            // position, wrapping past 9, while positions 5, 11, 17 and 23, and anything past 28,
            // become dashes. A device ID starting "12345-" gives 4, 6, 8, 0, 2 from 1+3, 2+4, 3+5,
            // 4+6 and 5+7. With no record or a blank device ID the result is empty.
            StringBuilder removalCodeBuilder = new StringBuilder();
            string deviceID = string.Empty;
            int i = 0;
            int calculation = 0;

            if (_subscriptionInfo != null && !string.IsNullOrWhiteSpace(_subscriptionInfo.DeviceID))
            {
                deviceID = _subscriptionInfo.DeviceID;

                for (; i < deviceID.Length; i++)
                {
                    if (i >= 0 && i < 5)
                    {
                        calculation = Convert.ToInt32(deviceID.Substring(i, 1)) + 3 + i;
                        // One subtraction is enough, because the largest possible sum is 9 + 3 + 5
                        // = 17, in the last group.
                        if (calculation > 9)
                        {
                            calculation -= 10;
                        }

                        removalCodeBuilder.Append(calculation);
                    }
                    else if (i > 5 && i < 11)
                    {
                        // In the second group each digit gets 2 plus its offset from position 5,
                        // so position 6 adds 3 and position 10 adds 7; a non-digit in any group
                        // position throws FormatException.
                        calculation = Convert.ToInt32(deviceID.Substring(i, 1)) + 2 + (i - 5);
                        if (calculation > 9)
                        {
                            calculation -= 10;
                        }

                        removalCodeBuilder.Append(calculation);
                    }
                    else if (i > 11 && i < 17)
                    {
                        calculation = Convert.ToInt32(deviceID.Substring(i, 1)) + 1 + (i - 11);
                        if (calculation > 9)
                        {
                            calculation -= 10;
                        }

                        removalCodeBuilder.Append(calculation);
                    }
                    else if (i > 17 && i < 23)
                    {
                        calculation = Convert.ToInt32(deviceID.Substring(i, 1)) + 2 + (i - 17);
                        if (calculation > 9)
                        {
                            calculation -= 10;
                        }

                        removalCodeBuilder.Append(calculation);
                    }
                    else if (i > 23 && i < 29)
                    {
                        calculation = Convert.ToInt32(deviceID.Substring(i, 1)) + 3 + (i - 23);
                        if (calculation > 9)
                        {
                            calculation -= 10;
                        }

                        removalCodeBuilder.Append(calculation);
                    }
                    else
                    {
                        removalCodeBuilder.Append("-");
                    }
                }
            }

            return removalCodeBuilder.ToString();
        }

        /// <summary>
        /// Checks a site activation in five steps that stop at the first failure. Online sources
        /// need a valid licence code, the report-analyzer product also needs a valid parent licence
        /// code, the organisation must be longer than eight characters, the code must match the
        /// dashed five-group format, and finally the code must decode against organisation and
        /// product. The last step reads _activationInfo and _subscriptionInfo, and on success it
        /// replaces _subscriptionInfo.
        /// </summary>
        public virtual bool CanActivateSiteLicenseActivation(ActivationInformation activationInfo)
        {
            // Flow through variables
            bool validSiteActivation = true;
            int step = 1;
            int numOfSteps = 5;

            for (;
                step <= numOfSteps && validSiteActivation == true; ++step)
            {
                switch (step)
                {
                    case 1:
                        // Only online sources require a valid licence code at this step.
                        if (this.Source == Source.ONLINE && !ValidLicenseCode(activationInfo.LicenseCode))
                        {
                            validSiteActivation = false;
                        }

                        break;
                    case 2:
                        if ((activationInfo.Product == Enums.CRSProduct.CRSLimsReportAnalyzer)
                            && !ValidLicenseCode(activationInfo.ParentLicenseCode))
                        {
                            validSiteActivation = false;
                        }

                        break;
                    case 3:
                        // The length rule is needed because validSiteActivationCode compares
                        // characters up to index 8 of the upper-cased name.
                        if (string.IsNullOrWhiteSpace(activationInfo.Organisation)
                            || activationInfo.Organisation.Length <= 8)
                        {
                            validSiteActivation = false;
                        }

                        break;
                    case 4:
                        // The format is checked before decoding, so a malformed code fails here
                        // before reaching the character indexing in validSiteActivationCode.
                        if (!validActivationCodeFormat(activationInfo.CompleteActivationCode))
                        {
                            validSiteActivation = false;
                        }

                        break;
                    case 5:
                        validSiteActivation = validSiteActivationCode(
                            activationInfo.Organisation,
                            activationInfo.CompleteActivationCode,
                            activationInfo.Product);
                        break;
                }
            }

            return validSiteActivation;
        }

        /// <summary>
        /// Decides whether activation is needed by checking the stored record in eight steps that
        /// stop at the first error. With no stored record, activation is needed and there is no
        /// error. A record that loads and passes every check returns false and becomes
        /// _subscriptionInfo. Any later failure returns true with the error; except for load
        /// failures, the stored record is then removed and ErrorAction reports the deletion.
        /// </summary>
        public virtual async Task<Result> ShouldActivate(string identificationCode)
        {
            bool shouldActivate = true;
            bool sourceExist = false;
            bool deleteActivationOnError = true;
            SubscriptionInfo subscriptionInfo = null;
            string activationCode = string.Empty;
            BoolResult infoBR = null;
            Enums.ErrorActions errorAction = Enums.ErrorActions.NO_ACTION;
            int step = 1;
            int error = 0;
            int numOfSteps = 8;

            for (;
                step <= numOfSteps && error == 0; ++step)
            {
                switch (step)
                {
                    case 1:
                        if (_storeSettings != null)
                        {
                            subscriptionInfo = SubscriptionInfoFactory.Make(_storeSettings);

                            if (subscriptionInfo != null)
                            {
                                sourceExist = await subscriptionInfo.SourceExist();
                                if (!sourceExist)
                                {
                                    // Setting step to numOfSteps makes the loop's ++step go past
                                    // it, which ends the loop and skips step 8, so shouldActivate
                                    // stays true with error 0. validSiteActivationCode uses the
                                    // same jump.
                                    step = numOfSteps;
                                }
                            }
                            else
                            {
                                error = (int)CRSSubscriptionErrors.ACT_SA_INVALID_INFO_FILE_OBJECT;
                            }
                        }
                        else
                        {
                            error = (int)CRSSubscriptionErrors.ACT_SA_EMPTY_SETTINGS_OBJECT;
                        }

                        break;
                    case 2:
                        error = await subscriptionInfo.Load();
                        if (error == 0)
                        {
                            if (subscriptionInfo == null)
                            {
                                error = (int)CRSSubscriptionErrors.ACT_SA_SUBSCRIPTIONINFO_NULL;
                            }
                            else
                            {
                                error = await subscriptionInfo.UpdateDaysLeft();
                            }
                        }

                        // A failed load or days-left update returns its error but keeps the stored
                        // record, because deleteActivationOnError is cleared.
                        if (error != 0)
                        {
                            deleteActivationOnError = false;
                            shouldActivate = true;
                        }

                        break;
                    case 3:
                        // A compromised record becomes an error, which leads to its removal after
                        // the loop.
                        infoBR = await subscriptionInfo.InfoIsCompromised();
                        error = infoBR.Error;
                        if (error == 0 && infoBR.Result)
                        {
                            error = (int) CRSSubscriptionErrors.ACT_SA_SUBSCRIPTION_INFO_COMPROMISED;
                        }

                        break;
                    case 4:

                        // Only SINGLESEAT and SITE pass; UNKNOWN and any other value are errors.
                        switch (subscriptionInfo.LicenseType)
                        {
                            case LicenseType.UNKNOWN:
                                error = (int) CRSSubscriptionErrors.ACT_SA_UNKNOWN_LICENSE_TYPE;
                                break;
                            case LicenseType.SINGLESEAT:
                            case LicenseType.SITE:
                                break;
                            default:
                                error = (int) CRSSubscriptionErrors.ACT_SA_DEFAULT_LICENSE_TYPE;
                                break;
                        }


                        if (error == 0)
                        {
                            // Step 5 recalculates the activation code, which reads BuildType and
                            // IDCode from _activationInfo, so a minimal one is built here from the
                            // stored build type and the caller's identification code.
                            _activationInfo = new ActivationInformation()
                            {
                                BuildType = subscriptionInfo.BuildType,
                                IDCode = identificationCode
                            };
                        }

                        break;
                    case 5:
                        if (string.IsNullOrWhiteSpace(subscriptionInfo.LicenseCode) ||
                            string.IsNullOrWhiteSpace(subscriptionInfo.ActivationCode) ||
                            subscriptionInfo.EndDate == DateTime.MinValue ||
                            string.IsNullOrWhiteSpace(subscriptionInfo.DeviceID))
                        {
                            // Reports only the first missing field, checked in the order licence
                            // code, activation code, end date, device ID.
                            if (string.IsNullOrWhiteSpace(subscriptionInfo.LicenseCode))
                            {
                                error = (int) CRSSubscriptionErrors.ACT_SA_SITE_EMPTY_LICENSE_CODE;
                            }
                            else if (string.IsNullOrWhiteSpace(subscriptionInfo.ActivationCode))
                            {
                                error = (int) CRSSubscriptionErrors.ACT_SA_SITE_EMPTY_ACTIVATION_CODE;
                            }
                            else if (subscriptionInfo.EndDate == DateTime.MinValue)
                            {
                                error = (int) CRSSubscriptionErrors.ACT_SA_SITE_EMPTY_END_DATE;
                            }
                            else if (string.IsNullOrWhiteSpace(subscriptionInfo.DeviceID))
                            {
                                error = (int) CRSSubscriptionErrors.ACT_SA_SITE_EMPTY_DEVICEID;
                            }
                        }
                        else
                        {
                            // The caller's identification code must match the stored device ID
                            // exactly.
                            if (!identificationCode.Equals(subscriptionInfo.DeviceID))
                            {
                                error = (int) CRSSubscriptionErrors.ACT_SA_ID_CODE_NOT_EQUAL;
                            }
                            else
                            {
                                // CalculateCompleteActivationCode reads the _subscriptionInfo
                                // field, not the local subscriptionInfo, so its result depends on
                                // the record the instance holds at this point.
                                error = CalculateCompleteActivationCode(out activationCode);
                                if (error == 0 && !subscriptionInfo.ActivationCode.Equals(activationCode))
                                {
                                    error = (int) CRSSubscriptionErrors.ACT_SA_SITE_ACTIVATION_CODE_NOT_EQUAL;
                                }
                            }
                        }

                        break;
                    case 6:
                        // Grace status passes, expired or unknown status fails, and any status not
                        // listed here passes.
                        switch (await subscriptionInfo.SetLicenseStatus())
                        {
                            case LicenseValidity.GRACE:
                                break;
                            case LicenseValidity.EXPIRED:
                                error = (int) CRSSubscriptionErrors.ACT_SA_ENDDATE_IS_EXPIRED;
                                break;
                            case LicenseValidity.UNKNOWN:
                                error = (int) CRSSubscriptionErrors.ACT_SA_UNKNOWN_LICENSE_STATUS;
                                break;
                        }

                        break;
                    case 7:
                        // The stored activation date must pass the record's own
                        // HasValidActivationDate check.
                        if (!subscriptionInfo.HasValidActivationDate())
                        {
                            error = (int) CRSSubscriptionErrors.ACT_SA_INVALID_ACTIVATION_DATE;
                        }

                        break;
                    case 8:
                        // Reached only when every earlier step passed without a jump.
                        shouldActivate = false;
                        break;
                }
            }

            // removeInfo acts on the _subscriptionInfo field, not on the local record that failed.
            if ((error != 0) && deleteActivationOnError)
            {
                shouldActivate = true;
                await removeInfo();
                errorAction = Enums.ErrorActions.ACTIVATION_DELETED;
            }
            else if (sourceExist && error == 0)
            {
                // Only a record that exists and passed every check is installed.
                _subscriptionInfo = subscriptionInfo;
            }

            return new BoolResult() {Result = shouldActivate, Error = error, ErrorAction = errorAction};
        }

        /// <summary>
        /// Validates the Activation Code format.
        /// </summary>
        /// <returns>True if the Activation Code format is valid (no length check); otherwise false</returns>
        /// <param name="activationCode">Activation Code</param>
        public virtual bool validActivationCodeFormat(string activationCode)
        {
            var expression = new Regex("[a-hj-np-zA-HJ-NP-Z0-9]{5}-[a-hj-np-zA-HJ-NP-Z0-9]{5}-" +
                                       "[a-hj-np-zA-HJ-NP-Z0-9]{5}-[a-hj-np-zA-HJ-NP-Z0-9]{5}-[a-hj-np-zA-HJ-NP-Z0-9]{5}");
            return expression.IsMatch(activationCode);
        }

        /// <summary>
        /// Gets the license code.
        /// </summary>
        /// <returns>
        /// The license code.
        /// </returns>
        public virtual async Task<StringResult> GetLicenseCode()
        {
            // Returns the stored licence code without touching _subscriptionInfo. Missing
            // settings, a null factory result or no stored source all give an empty code with
            // error 0; only a failed Load reports an error.
            int error = 0;
            string licenseCode = string.Empty;

            if (_storeSettings != null)
            {
                SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(_storeSettings);
                if (subscriptionInfo != null)
                {
                    if (await subscriptionInfo.SourceExist())
                    {
                        error = await subscriptionInfo.Load();
                        if (error == 0)
                        {
                            licenseCode = subscriptionInfo.LicenseCode;
                        }
                    }
                }
            }

            return new StringResult() {Error = error, Result = licenseCode};
        }

        /// <summary>
        /// Gets the Identification code.
        /// </summary>
        /// <returns>
        /// The Identification code.
        /// </returns>
        public virtual async Task<StringResult> GetIdCode()
        {
            // Works like GetLicenseCode but returns the stored device ID.
            int error = 0;
            string idCode = string.Empty;

            if (_storeSettings != null)
            {
                SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(_storeSettings);
                if (subscriptionInfo != null)
                {
                    if (await subscriptionInfo.SourceExist())
                    {
                        error = await subscriptionInfo.Load();
                        if (error == 0)
                        {
                            idCode = subscriptionInfo.DeviceID;
                        }
                    }
                }
            }

            return new StringResult() {Error = error, Result = idCode};
        }

        /// <summary>
        /// Check for reaching the subscription service.
        /// </summary>
        /// <returns><c>true</c>, if subscription service reachable was ised, <c>false</c> otherwise.</returns>
        public virtual async Task<bool> IsSubscriptionServiceReachable()
        {
            // Sends a GET to the gateway address, with Basic credentials, or else to the
            // configured service address, and counts the service as reachable only on HTTP 200.
            // Any other status, a thrown exception or a malformed address gives false.
            bool canReachSubscriptionService = false;
            string subscriptionServiceAddress = string.Empty;

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseProxy = !_bypassSystemProxy;
            // Passing true makes the client own the handler, so disposing the client in finally
            // also disposes the handler.
            var client = new HttpClient(handler, true);
            // No-cache asks intermediaries not to answer from a cache, so the check reaches the
            // service itself.
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue();
            client.DefaultRequestHeaders.CacheControl.NoCache = true;

            try
            {
                if (!string.IsNullOrWhiteSpace(CRSActivationGateway.GetGatewayAddress()))
                {
                    subscriptionServiceAddress = CRSActivationGateway.GetGatewayAddress();
                    client.DefaultRequestHeaders.Authorization = CreateGatewayAuthentication();
                }
                else
                {
                    subscriptionServiceAddress = AppConfiguration.Instance.SubscriptionServiceBaseAddress;
                }

                HttpRequestMessage request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Get,
                    RequestUri = new Uri(subscriptionServiceAddress)
                };

                // Only the headers are awaited, so the body is not read; the status code is all
                // the check needs.
                HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

                canReachSubscriptionService = response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                canReachSubscriptionService = false;
            }
            finally
            {
                client.Dispose();
            }

            return canReachSubscriptionService;
        }

        /// <summary>
        /// Determines if the error received from the subscription service was indeed an error or not.
        /// </summary>
        /// <returns><c>true</c>, if SS error was ised, <c>false</c> otherwise.</returns>
        public virtual bool IsSubscriptionServiceError(int? error)
        {
            // Returns true when the given code is defined in SubscriptionServiceErrors. Otherwise
            // it returns true when the last parsed reply carried a non-zero error, whatever code
            // was passed. A null code with no stored reply gives false.
            bool ssError = false;

            if (error.HasValue && Enum.IsDefined(typeof(SubscriptionServiceErrors), error.Value))
            {
                ssError = true;
            }
            else if (_onlineSubscriptionServiceReply != null)
            {
                if (_onlineSubscriptionServiceReply.error.HasValue)
                {
                    if (_onlineSubscriptionServiceReply.error.Value != 0)
                    {
                        ssError = true;
                    }
                }
            }

            return ssError;
        }

        /// <summary>
        /// Checks whether subscription info is near end date or not
        /// </summary>
        /// <returns><c>true</c>, if info is near end, <c>false</c> otherwise.</returns>
        public bool WillEndWithin30Days()
        {
            bool willEndWithin30Days = false;

            if (this.SubscriptionInfo != null)
            {
                // TimeSpan.Days truncates toward zero: 30 days and 23 hours left counts as 30 and
                // returns true, 31 days returns false, and a date already past gives a negative
                // count, which also returns true.
                if ((this.SubscriptionInfo.EndDate - DateTime.Now).Days <= 30)
                {
                    willEndWithin30Days = true;
                }
            }

            return willEndWithin30Days;
        }

        /// <summary>
        /// Gets the expiration days left
        /// </summary>
        /// <returns>The expiration days left.</returns>
        public int GetExpirationDays()
        {
            // With no record, the empty TimeSpan gives 0. Days truncates, so an end date 12 hours
            // away gives 0, and one passed by 2 days and 5 hours gives -2.
            TimeSpan timeSpan = new TimeSpan();

            if (this.SubscriptionInfo != null)
            {
                timeSpan = this.SubscriptionInfo.EndDate - DateTime.Now;
            }

            return timeSpan.Days;
        }

        /// <summary>
        /// Determines whether the specified error is a retry error (server side error).
        /// </summary>
        /// <returns><c>true</c> if is retry error the specified error; otherwise, <c>false</c>.</returns>
        /// <param name="error">Error.</param>
        public bool IsRetryError(int error)
        {
            // Only 1707, 1711, 1712 and 1732 are retryable; every other code, including 0, returns
            // false.
            bool isRetryError = false;

            switch (error)
            {
                case 1707:
                case 1711:
                case 1712:
                case 1732:
                    isRetryError = true;
                    break;
                default:
                    isRetryError = false;
                    break;
            }

            return isRetryError;
        }

        /// <summary>
        /// Will force remove the subscription info file, this is a convenience method for the GUI.
        /// </summary>
        /// <returns>The force remove subscription info.</returns>
        public async Task ForceRemoveSubscriptionInfo()
        {
            // Task.Run unwraps the Task<int> returned by removeInfo, so the await ends only after
            // removal and rethrows its InvalidOperationException when no record is held. The error
            // code is discarded.
            await Task.Run(() => { return removeInfo(); });
        }

        /// <summary>
        /// Will create the (gateway) authentication in order to access the CRSProxyService
        /// </summary>
        /// <returns>The gateway authentication.</returns>
        public AuthenticationHeaderValue CreateGatewayAuthentication()
        {
            // Builds a Basic header from "username:password", encoded as UTF-8 and then as Base64.
            // A null gateway, or a blank username or password, returns null, and assigning null to
            // Authorization sends no header.
            AuthenticationHeaderValue authenticationHeaderValue = null;
            string credentials = string.Empty;

            if (CRSActivationGateway != null && !string.IsNullOrWhiteSpace(CRSActivationGateway.GetGatewayUsername()) &&
                !string.IsNullOrWhiteSpace(CRSActivationGateway.GetGatewayPassword()))
            {
                string password = CRSActivationGateway.GetGatewayPassword();
                credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(CRSActivationGateway.GetGatewayUsername() + ":" + password));
                authenticationHeaderValue = new AuthenticationHeaderValue("Basic", credentials);
            }

            return authenticationHeaderValue;
        }

        /// <summary>
        /// Derives the numeric part of the activation code from the licence code, renewal count,
        /// product number and end date of _subscriptionInfo, using the build-type constants chosen
        /// from _activationInfo. Renewal counts of 0 or 1 use the activation constant and divisor
        /// 7; higher counts use the renewal constant and divisor 13. The two loops then fold the
        /// value toward the ten-digit range 1,000,000,000 to 4,294,967,295, which step 4 of
        /// CalculateCompleteActivationCode relies on.
        /// </summary>
        private int calculateActivationCode(out string activationCode)
        {
            int error = 0;
            ulong value = 0;
            int renewal = 0;
            int product = 0;
            int day = 0;
            int month = 0;
            int year = 0;
            int activationEquation = 0;
            int renewalEquation = 0;
            SubscriptionInfo info = _subscriptionInfo;

            activationEquation = getInitActivationValue(_activationInfo.BuildType);
            renewalEquation = getInitRenewalValue(_activationInfo.BuildType);

            renewal = info.RenewalCount;
            product = (int)info.Product;
            day = info.EndDate.Day;
            month = info.EndDate.Month;
            year = info.EndDate.Year;

            // Worked example: licence code 12345621, renewal 1, product number 3, end date 15 June
            // 2030 and constant 1956 (a build type other than CRSBuildSDKGaltevan). The value is
            // 12345621 − 2030 + 1 × (1956 − 3 × 6) × (15 + 6 + 2030) / 7 = 12343591 + 567834 =
            // 12911425, and the second loop adds 1,000,000,000 + 2051, giving 1012913476. A
            // renewal count of 0 removes the whole second term.
            if (renewal <= 1)
            {
                // Activation
                value = (ulong)(Convert.ToDouble(info.LicenseCode) - year +
                                ((double)renewal) * (activationEquation - (product * month)) *
                                (day + month + year) / 7);
                // Each pass subtracts uint.MaxValue minus renewal × (day + month + year), pulling
                // values above 4,294,967,295 back into 32-bit range.
                while (value > uint.MaxValue)
                {
                    value = value - (uint.MaxValue - (ulong)(renewal) * (ulong)(day + month + year));
                }

                // Each pass raises a value with fewer than ten digits by 1,000,000,000 plus
                // renewal × (day + month + year).
                while (value < 1000000000)
                {
                    value = value + 1000000000 +
                            (ulong)(renewal * (day + month + year));
                }
            }
            else
            {
                // Renewal
                value = (ulong)(((double)Convert.ToDouble(info.LicenseCode) - (double)year +
                                ((double)renewal) * (renewalEquation - (product * month)) *
                                (day + month + year) / 13));
                while (value > uint.MaxValue)
                {
                    value = value - (uint.MaxValue - (ulong)(renewal) * (ulong)(day + month + year));
                }

                while (value < 1000000000)
                {
                    value = value + 1000000000 +
                            (ulong)(renewal * (day + month + year));
                }
            }

            /*
             * Convert to string.
             * A string must be used due to size.
             */
            activationCode = Convert.ToString(value);

            return error;
        }

        /// <summary>
        /// Picks 17 characters from fixed positions of the ID code (0, 2, 4, 7 to 9, 12, 13, 15,
        /// 16, 18, 19, 21, 22, 25 to 27), the same positions where createIDCode places the machine
        /// code, so it reverses that placement. Site records use the device ID stored in
        /// _subscriptionInfo; all others use the IDCode of _activationInfo. A blank ID gives an
        /// empty machine code with error 0, and an ID shorter than 28 characters throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int extractMachineCodeFromIDCode(out string machineCode)
        {
            int error = 0;
            StringBuilder machineCodeBuilder = new StringBuilder();
            string idCode = string.Empty;

            if (this.SubscriptionInfo != null && this.SubscriptionInfo.LicenseType == LicenseType.SITE)
            {
                idCode = this.SubscriptionInfo.DeviceID;
            }
            else
            {
                idCode = _activationInfo.IDCode;
            }

            if (!string.IsNullOrWhiteSpace(idCode))
            {
                machineCodeBuilder.Append(idCode[0]);
                machineCodeBuilder.Append(idCode[2]);
                machineCodeBuilder.Append(idCode[4]);

                machineCodeBuilder.Append(idCode[7]);
                machineCodeBuilder.Append(idCode[8]);
                machineCodeBuilder.Append(idCode[9]);

                machineCodeBuilder.Append(idCode[12]);
                machineCodeBuilder.Append(idCode[13]);

                machineCodeBuilder.Append(idCode[15]);
                machineCodeBuilder.Append(idCode[16]);

                machineCodeBuilder.Append(idCode[18]);
                machineCodeBuilder.Append(idCode[19]);

                machineCodeBuilder.Append(idCode[21]);
                machineCodeBuilder.Append(idCode[22]);

                machineCodeBuilder.Append(idCode[25]);
                machineCodeBuilder.Append(idCode[26]);
                machineCodeBuilder.Append(idCode[27]);
            }

            machineCode = machineCodeBuilder.ToString();

            return error;
        }

        /// <summary>
        /// Turns the machine code into the key used by CalculateCompleteActivationCode: the floor
        /// of the first nine digits divided by 7, then the floor of the last eight divided by 9,
        /// then filler digits until at least 15 characters exist. For machine code
        /// 12345678901234567 this gives 17636684 and 137174 (14 characters), plus a filler 4,
        /// making 176366841371744.
        /// </summary>
        private int calculateSecurityKey(out string securityKey)
        {
            int error = 0;
            StringBuilder securityKeyBuilder = new StringBuilder();
            ulong processValue = 0;
            int step = 0;

            string machineCode = string.Empty;

            // Initialize out variable.
            securityKey = string.Empty;

            // An empty machine code makes Substring throw, and non-digit characters make
            // Convert.ToUInt64 throw; both exceptions escape to the caller.
            error = extractMachineCodeFromIDCode(out machineCode);
            if (error == 0)
            {
                /*
                 * Calculate. Points to consider: The remainder are thrown away.
                 * Variables used must be ulong due to size.
                 * First we process the first 9 numbers, dividing it with 7.
                 */
                processValue = Convert.ToUInt64(machineCode.Substring(0, 9));
                // Math.Floor returns a double, which is appended as text; the values here stay
                // below 10^9, so they print as plain digits.
                securityKeyBuilder.Append(Math.Floor((processValue / 7.0d)));

                /* Now we process the last 8 numbers, dividing it with 9 */
                processValue = Convert.ToUInt64(machineCode.Substring(machineCode.Length - 8, 8));
                securityKeyBuilder.Append(Math.Floor((processValue / 9.0d)));

                /*
                 * Then we append further numbers as long as the key
                 * is short of 15 numbers.
                 * This time we multiply wiht 2 and add 7 and divide with +1
                 * of the iterations to avoid division with 0.
                 */
                while (securityKeyBuilder.Length < 15)
                {
                    ++step;
                    // The division is integer division done before the cast, so the filler digits
                    // for steps 1 to 6 are 4, 3, 3, 3, 2, 2: (2·1+7)/2 = 4, (2·2+7)/3 = 3 and
                    // (2·5+7)/6 = 2. From step 5 on the digit stays 2.
                    processValue = ((ulong)(Math.Floor((double)(((step * 2) + 7) / (step + 1)))));
                    securityKeyBuilder.Append(processValue);
                }

                /* Done. */
                if (securityKeyBuilder.Length > 15)
                {
                    securityKey = securityKeyBuilder.ToString(0, 15);
                }
                else
                {
                    securityKey = securityKeyBuilder.ToString();
                }

                securityKey = securityKeyBuilder.ToString();
            }

            return error;
        }

        /// <summary>
        /// Checks a site activation code against a company name and, unless it is
        /// CRS_PRODUCTID_UKNOWN, a product. It pulls fields from fixed positions of the five
        /// dash-separated parts: a seven-hex-digit licence code, a seven-hex-digit end date, a
        /// two-digit product number, a one-hex-digit renewal count, six characters that must decode
        /// to letters of the company name, and a two-hex-digit check value. It returns true only
        /// when all steps pass, and then replaces _subscriptionInfo with a site-licence record
        /// built from the decoded values.
        /// </summary>
        private bool validSiteActivationCode(string companyName, string activationCode, Enums.CRSProduct productID)
        {
            const string HEXVALUE = "0123456789ABCDEF";
            bool success = false;
            bool continueProcessing = true;
            bool productIdMatch = true;
            int step = 1;
            int numOfSteps = 5;
            int error = 0;
            StringBuilder licenseCodeHexBuilder = new StringBuilder();
            StringBuilder productIdHexBuilder = new StringBuilder();
            StringBuilder productHexBuilder = new StringBuilder();
            StringBuilder productAuthHexBuilder = new StringBuilder();
            StringBuilder productAuthMixedBuilder = new StringBuilder();

            string companyNameMatchString = companyName.ToUpper();
            string licenseCode = string.Empty;
            string licenseCodeHex = string.Empty;
            string productIdHex = string.Empty;
            string productAuthHex = string.Empty;
            string productAuthMixed = string.Empty;
            string productAuthMixedHex = string.Empty;
            string productAuthMixedTest = string.Empty;
            string productAuthMixedTestHex = string.Empty;

            Enums.CRSProduct productIdentifier = 0;
            Enums.CRSProduct parentProductIdentifier = 0;
            DateTime ed = DateTime.MinValue;
            string endDateCurtailed = string.Empty;
            int year = int.MinValue;
            int month = int.MinValue;
            int day = int.MinValue;
            int i = 0;
            long total = 0;
            int renewal = 0;
            long productAuth = 0;
            string[] activationCodeParts = null;
            string part1 = string.Empty;
            string part2 = string.Empty;
            string part3 = string.Empty;
            string part4 = string.Empty;
            string part5 = string.Empty;
            // The candidate record is created up front but installed only at the end of step 5, on
            // success.
            SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(StoreSettings);

            // A failed check sets step to numOfSteps, so the loop's ++step ends the loop with
            // success still false; an empty company name or code sets error instead.
            for (; (step <= numOfSteps) && error == 0; ++step)
            {
                switch (step)
                {
                    /*
			     * Ready to start decoding.
			     */
                    case 1:
                        if (!string.IsNullOrWhiteSpace(companyName) && !string.IsNullOrWhiteSpace(activationCode))
                        {
                            /*
					 * Prepare activation code parts
					 */
                            activationCodeParts = activationCode.Split('-');
                            // Exactly five parts are required, and the indexes used below need
                            // each part to be at least five characters long.
                            if (activationCodeParts.Length == 5)
                            {
                                part1 = activationCodeParts[0];
                                part2 = activationCodeParts[1];
                                part3 = activationCodeParts[2];
                                part4 = activationCodeParts[3];
                                part5 = activationCodeParts[4];

                                /*
                                         * Prepare licence code.
					             */
                                licenseCodeHexBuilder.Append(part1[1]);
                                licenseCodeHexBuilder.Append(part1[3]);
                                licenseCodeHexBuilder.Append(part2[0]);
                                licenseCodeHexBuilder.Append(part2[4]);
                                licenseCodeHexBuilder.Append(part3[2]);
                                licenseCodeHexBuilder.Append(part4[2]);
                                licenseCodeHexBuilder.Append(part5[0]);

                                // Seven characters taken from scattered positions form the licence
                                // code in hexadecimal.
                                licenseCodeHex = licenseCodeHexBuilder.ToString();

                                // This loop form visits indexes 0 to 6 and stops after the first
                                // character that is not an uppercase hex digit; lowercase a to f
                                // are rejected.
                                for (i = -1; (i = i + 1) < 7 & continueProcessing == true;)
                                {
                                    if (HEXVALUE.Contains(licenseCodeHex[i].ToString()) == false)
                                    {
                                        continueProcessing = false;
                                    }
                                }

                                if (continueProcessing == true)
                                {
                                    // The hex value is converted to its decimal text, which must
                                    // then be a valid licence code; for example, hex 0BC6115 gives
                                    // 12345621.
                                    licenseCode = System.Convert
                                        .ToInt64(licenseCodeHex, 16)
                                        .ToString();

                                    // Online with a typed licence code, the decoded code must also
                                    // equal the typed one.
                                    if (this.Source == Source.ONLINE && !string.IsNullOrWhiteSpace(_activationInfo.LicenseCode))
                                    {
										if (licenseCode.Equals(_activationInfo.LicenseCode))
										{
											if (!ValidLicenseCode(licenseCode))
											{
												step = numOfSteps;
											}
										}
										else
										{
											step = numOfSteps;
										}
                                    }
                                    else if (!ValidLicenseCode(licenseCode))
                                    {
                                        step = numOfSteps;
                                    }
                                }
                                else
                                {
                                    step = numOfSteps;
                                }
                            }
                        }
                        else
                        {
                            error = (int) Errors.ACTIVATION_VALIDSITEACTIVATIONCODE_EMPTY_COMPANY_NAME;
                        }

                        break;
                    case 2:
                        /*
                         * Found "valid" licence code.
                         *
                         * Prepare endDateHex.
                         */
                        productIdHexBuilder.Append(part2[2]);
                        productIdHexBuilder.Append(part4[0]);
                        productIdHexBuilder.Append(part1[4]);
                        productIdHexBuilder.Append(part3[1]);
                        productIdHexBuilder.Append(part5[2]);
                        productIdHexBuilder.Append(part4[4]);
                        productIdHexBuilder.Append(part1[0]);

                        // productIdHex here holds the end date: seven hex digits whose decimal
                        // text must be eight digits, read as yyyyMMdd, such as 20301231 for 31
                        // December 2030.
                        productIdHex = productIdHexBuilder.ToString();
                        for (i = -1; (i = i + 1) < 7 & continueProcessing == true;)
                        {
                            if (HEXVALUE.Contains(productIdHex[i].ToString()) == false)
                            {
                                continueProcessing = false;
                            }
                        }

                        if (continueProcessing == true)
                        {
                            endDateCurtailed = System.Convert
                                .ToInt64(productIdHex, 16)
                                .ToString();

                            if (endDateCurtailed.Length == 8)
                            {
                                year = Int32.Parse(endDateCurtailed.Substring(0, 4));
                                month = Int32.Parse(endDateCurtailed.Substring(4, 2));
                                day = Int32.Parse(endDateCurtailed.Substring(6, 2));
                                // Years from 2013, months 1 to 12 and days 1 to 31 pass; anything
                                // outside fails the code.
                                if (year >= 2013 && month >= 1 && month <= 12 && day >= 1 &&
                                    day <= 31)
                                {
                                    ed = new DateTime(year, month, day, 23, 59, 59);
                                }
                                else
                                {
                                    step = numOfSteps;
                                }
                            }
                        }
                        else
                        {
                            step = numOfSteps;
                        }

                        break;
                    case 3:
                        // Two decimal digits form the product number, which must equal productID
                        // unless productID is CRS_PRODUCTID_UKNOWN; in that case any product is
                        // accepted and taken from the code.
                        if (char.IsNumber(part5[1]) && char.IsNumber(part2[3]))
                        {
                            productHexBuilder.Append(part5[1]);
                            productHexBuilder.Append(part2[3]);

                            productIdentifier = (Enums.CRSProduct) Int32.Parse(productHexBuilder.ToString());
                            if (productID != Enums.CRSProduct.CRS_PRODUCTID_UKNOWN && productID != productIdentifier)
                            {
                                step = numOfSteps;
                            }
                        }
                        else
                        {
                            step = numOfSteps;
                        }

                        break;
                    case 4:
                        if (HEXVALUE.Contains(part4[1].ToString()))
                        {
                            // The renewal count is a single hex digit, so it can range from 1 to
                            // 15; 0 fails.
                            renewal = Int32.Parse(part4[1].ToString(), System.Globalization.NumberStyles.HexNumber);
                            if (renewal < 1)
                            {
                                step = numOfSteps;
                            }
                        }
                        else
                        {
                            step = numOfSteps;
                        }

                        break;
                    case 5:
                        // For the report-analyzer product, the parent product comes from the typed
                        // input offline or from the last service reply online, and it is stored on
                        // the record only when known.
                        if (_activationInfo.Product == Enums.CRSProduct.CRSLimsReportAnalyzer)
                        {
                            if (_source == Source.OFFLINE)
                            {
                                if (_activationInfo.ParentProduct != Enums.CRSProduct.CRS_PRODUCTID_UKNOWN)
                                {
                                    parentProductIdentifier = _activationInfo.ParentProduct;
                                }
                            }
                            else
                            {
                                if (_onlineSubscriptionServiceReply != null &&
                                    _onlineSubscriptionServiceReply.SubscriptionInfo != null)
                                {
                                    parentProductIdentifier =
                                        (Enums.CRSProduct) _onlineSubscriptionServiceReply.SubscriptionInfo
                                            .ParentProductID;
                                }
                            }
                        }

                        // Six code characters are gathered and upper-cased for decoding. The four
                        // licence digits appended after them are not decoded, because only the
                        // first six positions are read.
                        productAuthMixedBuilder.Append(part2[1]);
                        productAuthMixedBuilder.Append(part3[4]);
                        productAuthMixedBuilder.Append(part3[0]);
                        productAuthMixedBuilder.Append(part1[2]);
                        productAuthMixedBuilder.Append(part4[3]);
                        productAuthMixedBuilder.Append(part5[3]);
                        productAuthMixedBuilder.Append(licenseCode.Substring(licenseCode.Length - 4, 4));

                        productAuthMixedHex = productAuthMixedBuilder.ToString().ToUpper();

                        // Each character goes through the fixed table in decode, one output
                        // character per input character.
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[0]));
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[1]));
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[2]));
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[3]));
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[4]));
                        productAuthHexBuilder.Append(decode(productAuthMixedHex[5]));
                        productAuthHex = productAuthHexBuilder.ToString();

                        if (productAuthHex.Length != 6)
                        {
                            productIdMatch = false;
                        }

                        if (productIdMatch)
                        {
                            // The six decoded characters must equal characters 0, 1, 2, 4, 6 and 8
                            // of the upper-cased company name, so the name needs at least nine
                            // characters.
                            if (productAuthHex[0] == companyNameMatchString[0]
                                && productAuthHex[1] == companyNameMatchString[1]
                                && productAuthHex[2] == companyNameMatchString[2]
                                && productAuthHex[3] == companyNameMatchString[4]
                                && productAuthHex[4] == companyNameMatchString[6]
                                && productAuthHex[5] == companyNameMatchString[8])
                            {
                                productIdMatch = true;
                            }
                            else
                            {
                                productIdMatch = false;
                            }
                        }

                        if (productIdMatch)
                        {
                            // Two more hex characters hold the check value compared below.
                            productAuthMixedTestHex = part5[4].ToString() + part3[3].ToString();
                            for (i = -1; (i = i + 1) < 2 & continueProcessing == true;)
                            {
                                if (HEXVALUE.Contains(productAuthMixedTestHex[i].ToString()) == false)
                                {
                                    continueProcessing = false;
                                }
                            }

                            if (continueProcessing == true)
                            {
                                i = -1;
                                total = 0;
                                while ((i = i + 1) < 8)
                                {
                                    // The eight end-date digits are summed; for 20301231 that is
                                    // 2+0+3+0+1+2+3+1 = 12.
                                    total = total + long.Parse(endDateCurtailed.Substring(i, 1));
                                }

                                // The check value is the digit sum times the product number times
                                // the renewal count, e.g. 12 × 3 × 1 = 36.
                                productAuth = total * (int)productIdentifier *
                                              renewal;
                                // Values up to 255 fit in two hex digits and are compared
                                // numerically, so 36 must appear as 24.
                                if (productAuth <= 255)
                                {
                                    if (long.Parse(productAuthMixedTestHex, System.Globalization.NumberStyles.HexNumber) ==
                                        productAuth)
                                    {
                                        success = true;
                                    }
                                }
                                else
                                {
                                    // Larger values are written with at least four uppercase hex
                                    // digits, and only the last two are compared; for example, 300
                                    // becomes 012C and must match 2C.
                                    productAuthMixed = productAuth.ToString("X4").ToUpper();

                                    if (productAuthMixed.Length == 1)
                                    {
                                        productAuthMixedTest = "0" + productAuthMixed;
                                    }
                                    else if (productAuthMixed.Length > 2)
                                    {
                                        productAuthMixedTest = productAuthMixed.Substring(productAuthMixed.Length - 2, 2);
                                    }
                                    else
                                    {
                                        productAuthMixedTest = productAuthMixed;
                                    }

                                    if (productAuthMixedTest.Equals(productAuthMixedTestHex))
                                    {
                                        success = true;
                                    }
                                }

                                if (success == true)
                                {
                                    // The record is rebuilt from the decoded values. HasPreConfig
                                    // is copied from the current _subscriptionInfo, which
                                    // therefore must not be null.
                                    subscriptionInfo.AppMode = AppMode.APPMODE_CRS_FULL;
                                    subscriptionInfo.LicenseType = LicenseType.SITE;
                                    subscriptionInfo.BuildType = _activationInfo.BuildType;
                                    subscriptionInfo.LicenseCode = licenseCode;
                                    subscriptionInfo.Product = productIdentifier;
                                    subscriptionInfo.EndDate = ed;
                                    subscriptionInfo.ActivationDate = DateTime.Now;
                                    subscriptionInfo.RenewalCount = renewal;
                                    subscriptionInfo.HasPreConfig = _subscriptionInfo.HasPreConfig;

                                    // A full 29-character ID code becomes the device ID. Otherwise
                                    // a 17-character machine code is combined with the decoded
                                    // licence code by createIDCode, and with neither available the
                                    // device ID stays unset.
                                    if (!string.IsNullOrWhiteSpace(_activationInfo.IDCode) &&
                                        _activationInfo.IDCode.Length == 29)
                                    {
                                        subscriptionInfo.DeviceID = _activationInfo.IDCode;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(_activationInfo.MachineCode) &&
                                             _activationInfo.MachineCode.Length == 17)
                                    {
                                        subscriptionInfo.DeviceID = createIDCode(licenseCode,
                                            _activationInfo.MachineCode);
                                    }

                                    subscriptionInfo.CompanyName = companyName;

                                    if (parentProductIdentifier != Enums.CRSProduct.CRS_PRODUCTID_UKNOWN)
                                    {
                                        subscriptionInfo.ParentProduct = parentProductIdentifier;
                                    }

                                    // For the report-analyzer product, the internal licence type
                                    // comes from the service reply online or from the typed input
                                    // offline, and stays unset when neither provides one.
                                    if (productIdentifier == Enums.CRSProduct.CRSLimsReportAnalyzer)
                                    {
                                        if (_source == Source.ONLINE && _onlineSubscriptionServiceReply != null)
                                        {
                                            if (_onlineSubscriptionServiceReply.HasValueInternalLicenseType())
                                            {
                                                if (_onlineSubscriptionServiceReply
                                                    .IsSingleInternalLicenseType())
                                                {
                                                    subscriptionInfo.InternalLicenseType = LicenseType.SINGLESEAT;
                                                }
                                                else if (_onlineSubscriptionServiceReply
                                                    .IsSiteInternalLicenseType())
                                                {
                                                    subscriptionInfo.InternalLicenseType = LicenseType.SITE;
                                                }
                                            }
                                        }
                                        else if (_source == Source.OFFLINE && _activationInfo != null)
                                        {
                                            if (_activationInfo.InternalLicenseType.HasValue)
                                            {
                                                subscriptionInfo.InternalLicenseType =
                                                    _activationInfo.InternalLicenseType.Value;
                                            }
                                        }
                                    }

                                    // Installing the record here lets the following
                                    // CalculateCompleteActivationCode call in ActivateAsync and
                                    // RenewAsync work from the decoded data.
                                    _subscriptionInfo = subscriptionInfo;
                                }
                            }
                        }

                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// Interleaves an eight-character licence code and a 17-character machine code into the
        /// 29-character dashed ID layout: licence characters at positions 1, 3, 6, 10, 14, 20, 24
        /// and 28, and machine characters in the other non-dash positions, where
        /// extractMachineCodeFromIDCode reads them back. Shorter inputs throw
        /// IndexOutOfRangeException.
        /// </summary>
        private string createIDCode(string licenseCode, string machineCode)
        {
            StringBuilder idCodeBuilder = new StringBuilder("00000-00000-00000-00000-00000");

            idCodeBuilder.Replace('0', licenseCode[0], 1, 1);
            idCodeBuilder.Replace('0', licenseCode[1], 3, 1);
            idCodeBuilder.Replace('0', licenseCode[2], 6, 1);
            idCodeBuilder.Replace('0', licenseCode[3], 10, 1);
            idCodeBuilder.Replace('0', licenseCode[4], 14, 1);
            idCodeBuilder.Replace('0', licenseCode[5], 20, 1);
            idCodeBuilder.Replace('0', licenseCode[6], 24, 1);
            idCodeBuilder.Replace('0', licenseCode[7], 28, 1);

            idCodeBuilder.Replace('0', machineCode[0], 0, 1);
            idCodeBuilder.Replace('0', machineCode[1], 2, 1);
            idCodeBuilder.Replace('0', machineCode[2], 4, 1);
            idCodeBuilder.Replace('0', machineCode[3], 7, 1);
            idCodeBuilder.Replace('0', machineCode[4], 8, 1);
            idCodeBuilder.Replace('0', machineCode[5], 9, 1);
            idCodeBuilder.Replace('0', machineCode[6], 12, 1);
            idCodeBuilder.Replace('0', machineCode[7], 13, 1);
            idCodeBuilder.Replace('0', machineCode[8], 15, 1);
            idCodeBuilder.Replace('0', machineCode[9], 16, 1);
            idCodeBuilder.Replace('0', machineCode[10], 18, 1);
            idCodeBuilder.Replace('0', machineCode[11], 19, 1);
            idCodeBuilder.Replace('0', machineCode[12], 21, 1);
            idCodeBuilder.Replace('0', machineCode[13], 22, 1);
            idCodeBuilder.Replace('0', machineCode[14], 25, 1);
            idCodeBuilder.Replace('0', machineCode[15], 26, 1);
            idCodeBuilder.Replace('0', machineCode[16], 27, 1);

            return idCodeBuilder.ToString();
        }

        /// <summary>
        /// Maps one character through a fixed substitution table used by validSiteActivationCode
        /// for the company-name check. Characters not listed, including I, O and all lowercase
        /// letters, map to '\0', which does not match ordinary name letters.
        /// </summary>
        private char decode(char charToDecode)
        {
            char returnChar = '\0';

            switch (charToDecode)
            {
                case '0':
                    returnChar = 'A';
                    break;
                case '1':
                    returnChar = 'B';
                    break;
                case '2':
                    returnChar = 'C';
                    break;
                case '3':
                    returnChar = 'D';
                    break;
                case '4':
                    returnChar = 'E';
                    break;
                case '5':
                    returnChar = 'F';
                    break;
                case '6':
                    returnChar = 'G';
                    break;
                case '7':
                    returnChar = 'H';
                    break;
                case '8':
                    returnChar = 'I';
                    break;
                case '9':
                    returnChar = 'J';
                    break;
                case 'A':
                    returnChar = 'K';
                    break;
                case 'B':
                    returnChar = 'L';
                    break;
                case 'C':
                    returnChar = 'M';
                    break;
                case 'D':
                    returnChar = 'N';
                    break;
                case 'E':
                    returnChar = 'O';
                    break;
                case 'F':
                    returnChar = 'P';
                    break;
                case 'G':
                    returnChar = 'Q';
                    break;
                case 'H':
                    returnChar = 'R';
                    break;
                case 'J':
                    returnChar = 'S';
                    break;
                case 'K':
                    returnChar = 'T';
                    break;
                case 'L':
                    returnChar = 'U';
                    break;
                case 'M':
                    returnChar = 'V';
                    break;
                case 'N':
                    returnChar = 'W';
                    break;
                case 'P':
                    returnChar = 'X';
                    break;
                case 'Q':
                    returnChar = 'Y';
                    break;
                case 'R':
                    returnChar = 'Z';
                    break;
                case 'S':
                    returnChar = '.';
                    break;
                case 'T':
                    returnChar = ' ';
                    break;
                case 'U':
                    returnChar = '#';
                    break;
                case 'V':
                    returnChar = '-';
                    break;
                case 'W':
                    returnChar = '1';
                    break;
                case 'X':
                    returnChar = '2';
                    break;
                case 'Y':
                    returnChar = '3';
                    break;
                case 'Z':
                    returnChar = '4';
                    break;
            }

            return returnChar;
        }

        private int getInitActivationValue(Enums.CRSBuildType buildType)
        {
            /*
            * Init for 2013 and earlier: 1956
            */
            int value = 0;


            // Picks the constant that calculateActivationCode uses for renewal counts of 0 or 1.
            // The two build types yield different codes for the same licence data, so changing
            // either number makes previously computed codes stop matching.
            if (buildType == Enums.CRSBuildType.CRSBuildSDKGaltevan)
            {
                value = 2014;
            }
            else
            {
                value = 1956;
            }

            return value;
        }

        private int getInitRenewalValue(Enums.CRSBuildType buildType)
        {
            /*
             * Init for 2014: 2014 increased with 1 = 2015
             * Init for 2013 and earlier: 1962
             */
            int value = 0;


            // Makes the same choice for renewal counts above 1, used in the renewal branch of
            // calculateActivationCode.
            if (buildType == Enums.CRSBuildType.CRSBuildSDKGaltevan)
            {
                value = 2015;
            }
            else
            {
                value = 1962;
            }

            return value;
        }

        /// <summary>
        /// Keeps the caller's ActivationInformation and stamps the request action on it; the
        /// request helpers later call GenerateActivationInfoXML on this same object. private
        /// protected limits access to subclasses in the same assembly.
        /// </summary>
        private protected void setActivationInfo(ActivationInformation activationInfo, string requestAction)
        {
            _activationInfo = activationInfo;
            _activationInfo.SetRequestAction(requestAction);
        }

        /// <summary>
        /// A missing record is not an error: nothing is saved, and 0 is returned.
        /// </summary>
        private async Task<int> saveInfo()
        {
            int error = 0;

            if (_subscriptionInfo != null)
            {
                error = await _subscriptionInfo.Save();
            }

            return error;
        }
    }
} // End of namespace: com.fennozo.CRSSubscription
