/*
 * Declares the licence-activation contract and inherits logging members from
 * IGlobalHelperFunctions. A caller builds an ActivationInformation from a licence code, product,
 * subscription end date and build type. It sets up an IActivation from a store type, source and
 * preferences, then passes both to the online or offline activation methods. Further members cover
 * renewal, reset, activation checks, subscription info and licence validity. Every method except
 * the two InitialiseActivationObject overloads returns a Task.
 */
using com.fennozo.CRS.Windows.Interfaces;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IActivationHelperFunctions : IGlobalHelperFunctions
    {
        bool RequireActivation { get; }
        IActivation Activation { get; }
        Task<ActivationInformation> GenerateActivationInformationAsync(string licenseCode, CRSProduct crsProduct, DateTime endDateOfSubscription, CRSBuildType buildType, string deviceID = "");
        IActivation InitialiseActivationObject(ActivationInformationStoreType storeType, Source sourceType, CRSPreferences preferences);
        IActivation InitialiseActivationObject(ActivationInformationStoreType storeType, Source sourceType, CRSPreferences preferences, IActivation activation);
        Task LoadActivationAsync(CRSPreferences preferences);
        Task<ActiveSubscriptionInfoModel> LoadActiveSubscriptionInfoAsync();
        Task<string> ActivateOnlineLicenseAsync(IActivation activation, ActivationInformation activationInformation, CRSPreferences preferences);
        Task ActivateOfflineSingleSeatLicenseAsync(IActivation crsActivation, ActivationInformation activationInformation);
        /// <summary>
        /// Returns an int, unlike the single-seat offline call, which returns a plain Task.
        /// </summary>
        Task<int> ActivateOfflineSiteLicenseAsync(IActivation activation, ActivationInformation activationInformation);
        Task ActivateOfflineLicenceOnlineAsync();
        Task<string> RenewOnlineAsync();
        Task TryAutoRenewOnlineAsync();
        Task<string> ResetLicenseAsync(Source source, bool tryOfflineResetOnOnlineFailure = false);
        Task<BoolResult> CheckActivationAsync(IActivation activation);
        Task UpdateClientInfoExtranet();
        Task<bool> UpdatedHasPreConfigAsync();
        Task<LicenseValidity> GetLicenseValidity();
    }
}
