/*
 * Handles the URI the application is started with and routes the user to a screen through mediator
 * messages. ProcessStartUpUriAsync parses the query into name/value pairs and, when the host is
 * "startview", passes them to SetNavigationByUriAsync. That method loads preferences and the
 * offline subscription, then picks a target from the "page" parameter. Licence plate and VIN
 * targets open only for certain subscribed products, DC results only when both preference switches
 * are on, and update management without any check. The plate and VIN helpers build a
 * RegistrationInfoMessage from query parameters and either hand it to the page already shown or
 * ask for navigation to that page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Web;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services
{
    public class StartupUriService : IStartupUriService
    {
        private readonly ILogger<StartupUriService> _logger;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSPreferenceService _crsPreferenceService;
        /// <summary>
        /// Holds the message built by the most recent plate or VIN navigation; each such call
        /// replaces it.
        /// </summary>
        private RegistrationInfoMessage registrationInfoMessage;

        public StartupUriService(ILogger<StartupUriService> logger,
                                 ICRSMediatorService crsMediatorService,
                                 IActivationHelperFunctions activationHelperFunctions,
                                 ICRSPreferenceService crsPreferenceService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _crsPreferenceService = crsPreferenceService ?? throw new ArgumentNullException(nameof(crsPreferenceService));
        }

        public async Task ProcessStartUpUriAsync(Uri startUpUri)
        {
            // A missing URI, or one with a blank query, does nothing.
            if (startUpUri == null) { return; }
            if (!string.IsNullOrWhiteSpace(startUpUri.Query))
            {
                var queryDictionary = new NameValueCollection();
                try
                {
                    // On a parse error the message is logged and the empty collection is kept,
                    // which makes SetNavigationByUriAsync return without navigating.
                    queryDictionary = HttpUtility.ParseQueryString(HttpUtility.UrlDecode(startUpUri.Query));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message);
                }

                // The query is parsed for every host, but only "startview" leads to navigation.
                if (startUpUri.Host == "startview")
                {
                    int err = await SetNavigationByUriAsync(queryDictionary);
                    // DEFAULT_ERROR stands for success throughout this class; a failed
                    // subscription load arrives instead as a CRSException thrown from
                    // SetNavigationByUriAsync, which is not caught here.
                    if (err != (int)CRSException.Errors.DEFAULT_ERROR)
                    {
                        _logger.LogError(nameof(ProcessStartUpUriAsync), err);
                    }
                }
            }
        }

        /// <summary>
        /// Either returns DEFAULT_ERROR or throws: the only later assignment to err is the
        /// subscription load, and any other value from it is thrown at once.
        /// </summary>
        private async Task<int> SetNavigationByUriAsync(NameValueCollection queryDictionary)
        {
            int err = (int)CRSException.Errors.DEFAULT_ERROR;
            // Stays at the enum default when no subscription info is loaded, so the product checks
            // below then compare against that default.
            CRSProduct productSerial = default;

            CRSPreferences Preferences = _crsPreferenceService.Load();

            string navigationPage = "";
            if (queryDictionary.Count > 0)
            {
                // Lower-casing lets "NumberPlate" match "numberplate"; a missing page gives null,
                // which matches no case, so nothing is navigated.
                navigationPage = queryDictionary["page"]?.ToLower();
                // Subscription info is read from the offline XML store using the preferences just
                // loaded.
                IActivation CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, Preferences);
                err = await CurrentActivation.LoadSubscriptionInfo();
                if (err != (int)CRSException.Errors.DEFAULT_ERROR) { throw CRSException.Create(err); }

                if (CurrentActivation.SubscriptionInfo != null)
                {
                    productSerial = CurrentActivation.SubscriptionInfo.Product;
                }
            }
            else
            {
                return err;
            }

            switch (navigationPage)
            {
                case "numberplate":
                    // The two RDW_PLUS products appear in both this list and the VIN list, so they
                    // may use either search.
                    if (new List<CRSProduct>() { CRSProduct.CRS_PRODUCTID_RDW, CRSProduct.CRS_PRODUCTID_RDW_LITE, CRSProduct.CRS_PRODUCTID_RDW_RSA, CRSProduct.CRS_PRODUCTID_RDW_PLUS, CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE }.Contains(productSerial))
                    {
                        NavigateToLicenceplateSearch(queryDictionary);
                    }
                    break;

                case "vincode":
                    if (new List<CRSProduct>() { CRSProduct.CRS_PRODUCTID_VIN, CRSProduct.CRS_PRODUCTID_VIN_LITE, CRSProduct.CRS_PRODUCTID_RDW_PLUS, CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE }.Contains(productSerial))
                    {
                        NavigateToVinSearch(queryDictionary);
                    }
                    break;

                case "dcresults":
                    // Both switches must be on; in this case and the next, "GoToMainMenu" is sent
                    // before the target message.
                    if (Preferences.OnlineServicesEnabled && Preferences.DcResultsEnabled)
                    {
                        _crsMediatorService.Notify("GoToMainMenu");
                        _crsMediatorService.Notify("GoToDCResultsSelection");
                    }
                    break;

                // Update management is not gated on product or preferences.
                case "updatemgmt":
                    _crsMediatorService.Notify("GoToMainMenu");
                    _crsMediatorService.Notify("GoToUpdateManagement");
                    break;
            }

            if (err != (int)CRSException.Errors.DEFAULT_ERROR)
            {
                _logger.LogError(nameof(SetNavigationByUriAsync), err);
            }
            return err;
        }

        private void NavigateToLicenceplateSearch(NameValueCollection queryDictionary)
        {
            //?page=NumberPlate&regnr={license plate number}&country={country name}
            string registrationNumber = queryDictionary["regnr"];
            string country = queryDictionary["country"];
            // The same state parameter serves both a USA state and an Australian state.
            string stateUsaAbbr = queryDictionary["state"];
            string colorChe = queryDictionary["color"]?.ToLower();
            string finVehicleType = queryDictionary["vehicle_type"]?.ToLower();

            // Both regnr and country are required; otherwise the method sends nothing.
            if (!string.IsNullOrWhiteSpace(registrationNumber) && !string.IsNullOrWhiteSpace(country))
            {
                // The TryParse result is ignored, so an unknown country leaves parsedCountry at
                // its default; the parse is case-sensitive and also accepts numeric strings.
                Enum.TryParse(country, out CRSCountry parsedCountry);
                registrationInfoMessage = new RegistrationInfoMessage()
                {
                    RegNr = registrationNumber,
                    RegCountry = parsedCountry
                };

                // A USA state must be exactly two characters and is stored upper-cased, e.g. "ca"
                // becomes "CA".
                if (country.As<CRSCountry>() == CRSCountry.USA && !string.IsNullOrWhiteSpace(stateUsaAbbr) && stateUsaAbbr.Length == 2)
                {
                    registrationInfoMessage.UsaStateAbbr = stateUsaAbbr.ToUpper();
                }

                // An Australian state of two or three characters is upper-cased, e.g. "nsw"
                // becomes "NSW"; a missing state fails the null-conditional length test.
                if (country.As<CRSCountry>() == CRSCountry.Australia && stateUsaAbbr?.Length is 2 or 3)
                {
                    registrationInfoMessage.AusStateAbbr = stateUsaAbbr.ToUpper();
                }

                // Only "white", "blue" and "green" are recognised; any other colour leaves
                // parsedValue at the enum default of zero, and the "> 0" test then leaves the
                // message's colour unset.
                if (!string.IsNullOrWhiteSpace(colorChe))
                {
                    CheColorCode parsedValue = default;
                    switch (colorChe)
                    {
                        case "white":
                            parsedValue = CheColorCode.WHITE;
                            break;

                        case "blue":
                            parsedValue = CheColorCode.BLUE;
                            break;

                        case "green":
                            parsedValue = CheColorCode.GREEN;
                            break;
                    }
                    if (parsedValue > 0)
                    {
                        registrationInfoMessage.CheColorCode = parsedValue;
                    }
                }

                if (!string.IsNullOrWhiteSpace(finVehicleType))
                {
                    FinlandVehicleTypeCode finVehicleTypeCode;
                    // The input is already lower-case, so this case-sensitive parse matches only
                    // lower-case enum names or numeric strings such as "3"; anything else falls to
                    // the word mapping below.
                    if (Enum.TryParse(finVehicleType, out FinlandVehicleTypeCode paredValue))
                    {
                        finVehicleTypeCode = (paredValue == FinlandVehicleTypeCode.Unspecified) ? FinlandVehicleTypeCode.Unspecified : paredValue;
                    }
                    else
                    {
                        switch (finVehicleType)
                        {
                            case "moped":
                                finVehicleTypeCode = FinlandVehicleTypeCode.Moped;
                                break;

                            case "car":
                                finVehicleTypeCode = FinlandVehicleTypeCode.Car;
                                break;

                            case "motorcycle":
                                finVehicleTypeCode = FinlandVehicleTypeCode.MotorCycle;
                                break;

                            case "tractor":
                                finVehicleTypeCode = FinlandVehicleTypeCode.TractorOrMobileMachinery;
                                break;

                            case "allterrainvehicle":
                                finVehicleTypeCode = FinlandVehicleTypeCode.AllTerrainVehicle;
                                break;

                            case "transferpermitnumber":
                                finVehicleTypeCode = FinlandVehicleTypeCode.TransferPermitNumber;
                                break;

                            case "exportregistration":
                                finVehicleTypeCode = FinlandVehicleTypeCode.ExportRegistration;
                                break;

                            default:
                                finVehicleTypeCode = FinlandVehicleTypeCode.Unspecified;
                                break;
                        }
                    }
                    if (finVehicleTypeCode > 0)
                    {
                        registrationInfoMessage.FinlandVehicleTypeCode = finVehicleTypeCode;
                    }
                }

                // Send returns an object that is cast to bool; if the plate page is already shown
                // it receives the new plate, otherwise the mediator is asked to navigate there
                // with it.
                if ((bool)_crsMediatorService.Send("IsOnLicencePlatePage"))
                {
                    _crsMediatorService.Notify("NewLPFromURLReceived", registrationInfoMessage);
                }
                else
                {
                    _crsMediatorService.Notify("GoToLicencePlateSelectionFromURL", registrationInfoMessage);
                }
            }
        }

        private void NavigateToVinSearch(NameValueCollection queryDictionary)
        {
            // Both vin and country are required; the VIN travels in RegNr, and the country is
            // parsed as in the plate case.
            string vinCode = queryDictionary["vin"];
            string country = queryDictionary["country"];
            if (!string.IsNullOrWhiteSpace(vinCode) && !string.IsNullOrWhiteSpace(country))
            {
                Enum.TryParse(country, out CRSCountry parsedCountry);
                registrationInfoMessage = new RegistrationInfoMessage() { RegNr = vinCode, RegCountry = parsedCountry };

                // Same choice as for plates: update the VIN page if it is shown, otherwise
                // navigate to it.
                if ((bool)_crsMediatorService.Send("IsOnVinPage"))
                {
                    _crsMediatorService.Notify("NewVINFromURLReceived", registrationInfoMessage);
                }
                else
                {
                    _crsMediatorService.Notify("GoToVINCodeSelectionFromURL", registrationInfoMessage);
                }
            }
        }
    }
}
