/*
 * Attempts a one-shot licence activation against the online subscription service. ExecuteAsync
 * first reloads preferences and the stored activation, and sends the user to licence management if
 * that activation has expired. It then passes three gates: activation is required or was requested
 * by vehicle registration, the licence code is valid, and the service is reachable. Only an empty
 * result from online activation yields true. Any other outcome returns false, and unexpected
 * exceptions are wrapped in a CRSException.
 */
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.Logging;
using System;

namespace com.fennozo.CRS.Windows.Services
{
    public class AutomaticActivationService : IAutomaticActivationService
    {
        #region Private Members

        #region Dependency injected

        private readonly ILogger<AutomaticActivationService> _logger;
        private readonly ICRSPreferenceService _cRSPreferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly ICRSIdentificationCodeService _cRSIdentificationCodeService;
        private readonly ICRSMediatorService _crsMediatorService;
        #endregion

        #region Private enumerators

        /// <summary>
        /// Contains all error codes and text for this class
        /// </summary>
        internal enum Errors
        {
            /// <summary>
            /// Error code and text when the ExecuteAync has general exception 
            /// </summary>
            EXECUTEASYNC_GENERAL_EXCEPTION = 46901
        };

        #endregion

        #region Private fields

        /// <summary>
        /// Replaced on every ExecuteAsync call by InitializeAsync and later handed to the online
        /// activation; it stays null when the preference service returns null.
        /// </summary>
        private CRSPreferences _cRSPreferences;

        #endregion

        #endregion

        public AutomaticActivationService(ILogger<AutomaticActivationService> logger, ICRSPreferenceService cRSPreferenceService, 
            IActivationHelperFunctions activationHelperFunctions, ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
            ICRSIdentificationCodeService cRSIdentificationCodeService, ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cRSPreferenceService = cRSPreferenceService ?? throw new ArgumentNullException(nameof(cRSPreferenceService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _cRSIdentificationCodeService = cRSIdentificationCodeService ?? throw new ArgumentNullException(nameof(cRSIdentificationCodeService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        }

        /// <summary>
        /// Returns true only when the online activation result is empty; every early exit returns
        /// false, so callers cannot tell which gate stopped the attempt.
        /// </summary>
        public async Task<bool> ExecuteAsync(string licenceCode, bool registerByVehicleRequest = false)
        {
            _logger.LogTrace("Executing AutomaticActivationService::ExecuteAsync");

            bool activationSuccessful = false;

            try
            {
                _logger.LogInformation("Initialisation starting");
                // Runs before the gates, so each call reads freshly loaded activation state and
                // preferences.
                await InitializeAsync();

                _logger.LogInformation("Checking whether CRS isn't already activated");

                // For example, with activation already in place and registerByVehicleRequest
                // false, this returns false. With registerByVehicleRequest true, the check is
                // skipped and activation proceeds even when already activated.
                if (!_activationHelperFunctions.RequireActivation && !registerByVehicleRequest)
                {
                    _logger.LogInformation("CRS is already activated, so automated activation will not be started");
                    return false;
                }

                _logger.LogInformation("Checking whether the given licence code is valid");
                if (!_activationHelperFunctions.Activation.ValidLicenseCode(licenceCode))
                {
                    _logger.LogInformation("The given licence code is not valid");
                    return false;
                }
                _logger.LogInformation("Checking whether the subscription service can be reached for online activation");
                if (await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Subscription service"))
                {
                    _logger.LogInformation("Subscription service reachable, starting online activation");
                    return await this.ActivateOnlineAsync(licenceCode);
                }
                else if (registerByVehicleRequest)
                {
                    _logger.LogInformation("Subscription service not reachable");
                    return false;
                }
            }
            catch (CRSException)
            {
                // Rethrown unchanged so an error code set deeper down survives; only other
                // exceptions are wrapped with the 46901 code below.
                throw;
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.EXECUTEASYNC_GENERAL_EXCEPTION, ex);
            }

            // Reached only when the service was unreachable and the request did not come from
            // vehicle registration; the value is still false here.
            return activationSuccessful;
        }

        private async Task<bool> ActivateOnlineAsync(string licenceCode)
        {
            var crsBuildType = this.GetCRSBuildType();

            // The product is passed as unknown with DateTime.MinValue and an empty string, leaving
            // these facts to be settled by the activation itself.
            ActivationInformation activationInformation = await _activationHelperFunctions.GenerateActivationInformationAsync(
                licenceCode, CRSProduct.CRS_PRODUCTID_UKNOWN, DateTime.MinValue, crsBuildType, "");
            string activationResult = await _activationHelperFunctions.ActivateOnlineLicenseAsync(_activationHelperFunctions.Activation, activationInformation, this._cRSPreferences);

            // A null or empty result string counts as success, and any text is taken as a failure
            // message. For example, "" gives true and any non-empty message gives false.
            return string.IsNullOrEmpty(activationResult);
        }

        private CRSBuildType GetCRSBuildType()
        {
            // Every automatic activation is built as Standard regardless of input.
            return CRSBuildType.Standard;
        }

        /// <summary>
        /// Initialize this class.
        /// </summary>
        /// <returns>No value is returned.</returns>
        private async Task InitializeAsync()
        {
            this._cRSPreferences = this._cRSPreferenceService.Load();
            // With no preferences loaded, both the activation loading and the expiry check are
            // skipped without raising an error.
            if (this._cRSPreferences != null)
            {
                await this._activationHelperFunctions.LoadActivationAsync(this._cRSPreferences);
                if (await _activationHelperFunctions.GetLicenseValidity() == LicenseValidity.EXPIRED)
                {
                    // An expired licence only raises a mediator notification with a null payload;
                    // ExecuteAsync still goes on to the activation gates afterwards.
                    _crsMediatorService.Notify("GoToLicenceManagement", null!);  
                }
            }
        }
    }
}
