/*
 * Supplies the subscription checks used by the reply services. It recognises an
 * invalid-subscription status, tells whether the current activation is a site licence, and re-runs
 * automatic activation for that licence. Both async checks rebuild the activation from freshly
 * loaded preferences through GetCurrentActivation, so no subscription state is kept between calls.
 * A non-zero result from loading subscription info becomes a CRSException carrying that code.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRSSubscription;
using com.fennozo.BriviDex.Models.VRSReply;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public class VehicleReplyOperationBusinessService : IVehicleReplyOperationBusinessService
    {
        #region Declarations

        private ILogger _logger;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSPreferenceService _crsPreferenceService;
        private readonly IAutomaticActivationService _automaticActivationService;
        #endregion

        #region Constructors

        public VehicleReplyOperationBusinessService(ILogger<IVehicleReplyOperationBusinessService> logger, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService crsPreferenceService, IAutomaticActivationService automaticActivationService)
        {
            // Every dependency is required; a null one fails construction with
            // ArgumentNullException.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _crsPreferenceService = crsPreferenceService ?? throw new ArgumentNullException(nameof(crsPreferenceService));
            _automaticActivationService = automaticActivationService ?? throw new ArgumentNullException(nameof(automaticActivationService));
        }
        #endregion

        #region Public methods

        public bool IsInvalidSubscriptionResponse(RequestStatus requestStatus)
        {
            // A null status throws error 48801.
            if (requestStatus == null) throw CRSException.Create((int)Errors.ISINVALIDSUBSCRIPTIONRESPONSE_REQUESTSTATUS_NULL, new ArgumentNullException(nameof(requestStatus)));

            // Both parts must match: code 9 with extension 2 is invalid, while code 9 with
            // extension 1, or code 8 with extension 2, is not.
            return requestStatus.StatusCode == 9 && requestStatus.StatusCodeExt == 2;
        }

        public async Task<bool> IsSiteLicenceClientAsync()
        {
            var activation = await GetCurrentActivation();
            // A missing SubscriptionInfo gives null, which is not SITE, so the answer is false
            // rather than an exception.
            return activation.SubscriptionInfo?.LicenseType == LicenseType.SITE;
        }

        public async Task<bool> RegisterSiteLicenceClientAsync()
        {
            var activation = await GetCurrentActivation();
            // Passes the stored licence code with the flag true and returns the activation
            // outcome. SubscriptionInfo must be present, which holds when IsSiteLicenceClientAsync
            // has just returned true, as the reply services check first.
            return await _automaticActivationService.ExecuteAsync(activation.SubscriptionInfo.LicenseCode, true);
        }
        #endregion

        #region Private methods

        private async Task<IActivation> GetCurrentActivation()
        {
            var crsPreferences = _crsPreferenceService.Load();
            var currentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML,
                                                                                            Source.ONLINE,
                                                                                            crsPreferences);

            int result;
            // Zero means the subscription info loaded; any other value is thrown as the
            // CRSException code, so no activation is returned after a failed load.
            if ((result = await currentActivation.LoadSubscriptionInfo()) != 0) throw CRSException.Create(result);
            return currentActivation;
        }

        #endregion

        #region Enums

        private enum Errors
        {
            ISINVALIDSUBSCRIPTIONRESPONSE_REQUESTSTATUS_NULL = 48801,
        }
        #endregion
    }
}
