/*
 * Shows registration data for one vehicle in a popup. SetResultMessage takes a
 * RegisteredDataMessage and stores its title, plate and country. It then loads preferences and, on
 * a background task, builds a request from device info, the loaded subscription and the database
 * version, sends it through a client from _briviDexHelper, and hands the reply to
 * DeserializeToScreen. That method decodes and decompresses the payload with DecodeAndDeflate,
 * deserializes the XML into a country-specific model and copies weights and dimensions into
 * bindable properties. Faults in the task are logged and reported by a warning dialog on the UI
 * thread, and the cancel command asks the mediator to go back.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Builders;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class RegisteredDataViewModel : ViewModelBase
    {
        #region Member

        /// <summary>
        /// Used only by the cancel command, to request navigation back.
        /// </summary>
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IBriviDexHelperFunctions _briviDexHelper;

        private readonly INotificationDialogService _notificationDialogService;
        private readonly IDeviceInfo _deviceInfoService;

        private readonly ILogger<RegisteredDataViewModel> _logger;
        private readonly IDataAccessServiceRouter _dataAccessService;

        /// <summary>
        /// Set at the start of SetResultMessage; the activation object and the language in the
        /// request settings are read from here on the background task.
        /// </summary>
        private CRSPreferences _preference;
        private string _title;

        private string _vehicleDescription;
        private string _vehicleRegistration;
        private string _transmission;
        private string _propulsion;
        private string _emptyWeight;
        private string _totalWeight;
        private string _length;
        private string _width;
        private string _height;

        private string _licensePlate;
        /// <summary>
        /// Country of the plate; it is passed to Initialise before the client is created and goes
        /// into the request settings.
        /// </summary>
        private CRSCountry _lpCountry;

        public RelayCommand LoadingCommand { get; }
        public RelayCommand CancelPopupCommand { get; }

        #endregion

        #region Constructor

        public RegisteredDataViewModel(ICRSMediatorService crsMediatorService,
                            ICRSPreferenceService preferenceService,
                            IActivationHelperFunctions activationHelperFunctions,
                            IBriviDexHelperFunctions briviDexHelperFunctions,
                            IDeviceInfo deviceInfoService,
                            INotificationDialogService notificationDialogService,
                            ILogger<RegisteredDataViewModel> logger,
                            IDataAccessServiceRouter dataAccessService)
        {
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));

            _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));

            _briviDexHelper = briviDexHelperFunctions ?? throw new ArgumentNullException(nameof(briviDexHelperFunctions));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));

            // Only the cancel command is wired here.
            CancelPopupCommand = new RelayCommand(onCancelPopup);

        }
        #endregion

        #region View Properties

        public CRSPreferences Preferences
        {
            get { return _preference; }
            set
            {
                // Each setter here raises change notification only when the value differs, so
                // assigning the same value again does not refresh the view.
                if (value != _preference)
                {
                    _preference = value;
                    RaisePropertyChanged("Preferences");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /**
         VehicleDescription
         */
        public string VehicleDescription
        {
            get { return _vehicleDescription; }
            set
            {
                if (value == _vehicleDescription)
                {
                    return;
                }

                _vehicleDescription = value;
                RaisePropertyChanged("VehicleDescription");
            }
        }
        public string VehicleRegistration
        {
            get { return _vehicleRegistration; }
            set
            {
                if (value == _vehicleRegistration)
                {
                    return;
                }
                _vehicleRegistration = value;
                RaisePropertyChanged("VehicleRegistration");
            }
        }
        public string Transmission
        {
            get { return _transmission; }
            set
            {
                if (value == _transmission)
                {
                    return;
                }
                _transmission = value;
                RaisePropertyChanged("Transmission");
            }
        }
        public string Propulsion
        {
            get { return _propulsion; }
            set
            {
                if (value == _propulsion)
                {
                    return;
                }
                _propulsion = value;
                RaisePropertyChanged("Propulsion");
            }
        }
        public string EmptyWeight
        {
            get { return _emptyWeight; }
            set
            {
                if (value == _emptyWeight)
                {
                    return;
                }
                _emptyWeight = value;
                RaisePropertyChanged("EmptyWeight");
            }
        }
        public string TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                if (value == _totalWeight)
                {
                    return;
                }
                _totalWeight = value;
                RaisePropertyChanged("TotalWeight");
            }
        }
        public string Length
        {
            get { return _length; }
            set
            {
                if (value == _length)
                {
                    return;
                }
                _length = value;
                RaisePropertyChanged("Length");
            }
        }
        public string Width
        {
            get { return _width; }
            set
            {
                if (value == _width)
                {
                    return;
                }
                _width = value;
                RaisePropertyChanged("Width");
            }
        }
        public string Height
        {
            get { return _height; }
            set
            {
                if (value == _height)
                {
                    return;
                }
                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        /**
         LicensePlate
         */
        public string LicensePlate
        {
            get { return _licensePlate; }
            set
            {
                if (value == _licensePlate)
                {
                    return;
                }

                _licensePlate = value;
                RaisePropertyChanged("LicensePlate");
            }
        }

        public CRSCountry Country
        {
            get { return _lpCountry; }
            set
            {
                if (value == _lpCountry)
                {
                    return;
                }

                _lpCountry = value;
                RaisePropertyChanged("Country");
            }
        }

        #endregion

        #region ResultMessage

        public void SetResultMessage(object resultMessage)
        {
            if (resultMessage == null)
            {
                throw new ArgumentNullException(nameof(resultMessage));
            }

            // Loaded before the task starts because GetCurrentActivation and
            // CreateVehicleRequestSettingsAsync read Preferences from the background thread.
            Preferences = _preferenceService.Load();

            // A direct cast, so a message of any other type throws InvalidCastException here,
            // before any property is set.
            RegisteredDataMessage message = (RegisteredDataMessage)resultMessage;
            Title = message.Description;
            LicensePlate = message.LicensePlate;
            // Must be set before the task, since both Initialise and SetCountry in the request
            // settings read Country.
            Country = message.SelectedCountry;

            // Runs the request off the UI thread and is not awaited. SetResultMessage returns at
            // once, and results arrive later through the property setters or a dialog.
            Task.Run(async () =>
            {
                VrdDataRequestInfo? vrdDataRequestInfo = await CreateVrdRequestInfo(message.RecId);

                // If the builder yields null, the task ends without contacting the service and
                // without any warning.
                if (vrdDataRequestInfo is not null)
                {
                    // Initialise is called with the current Country before the client is created.
                    // The using block disposes the client once the reply has been copied to the
                    // screen.
                    _briviDexHelper.Initialise(Country);

                    using (BriviDexClient client = _briviDexHelper.CreateBriviDexClient())
                    {
                        IVrdDataReply? vrdDataReply = await client.RegistrationData.RetrieveRegistrationDataAsync(vrdDataRequestInfo);
                        DeserializeToScreen(vrdDataReply);
                    }
                }
            }).ContinueWith(task =>
            {
                // The continuation runs for every outcome, but only a faulted task is acted on; a
                // task that completed normally is ignored.
                if (task.IsFaulted && task.Exception is not null)
                {
                    // Logs the aggregate exception first and then its base exception, which holds
                    // the underlying failure from the request, the decoding or the XML parsing.
                    _logger.LogError(task.Exception.Message, task.Exception);
                    if (task.Exception.InnerExceptions?.Any() == true)
                    {
                        var exception = task.Exception.GetBaseException();
                        _logger.LogError(exception.Message, exception);
                    }

                    // The continuation runs on a thread-pool thread, so the dialog is shown
                    // through the application dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                            Resource.MESSAGE_VRS_REQUEST_ERROR, true, false, true, false);
                    });
                }
            });
        }

        private void DeserializeToScreen(IVrdDataReply? reply)
        {
            string? originalData;

            #region Validate
            // A missing reply, info or result string shows the no-data warning and leaves the
            // vehicle fields as they were.
            if (reply == null || reply.VrdDataInfo?.VrdResult == null)
            {
                InvokeShowWarning(Resource.MSG_TITLE_WARNING, Resource.REGISTERED_DATA_NO_DATA_PRESENT);
                return;
            }
            else
            {
                //Decode and Inflate response
                originalData = DecodeAndDeflate(reply.VrdDataInfo.VrdResult);

                // Empty or whitespace text after decompression is also treated as no data. A
                // malformed payload instead throws from DecodeAndDeflate and reaches the
                // continuation's error dialog.
                if (string.IsNullOrWhiteSpace(originalData))
                {
                    InvokeShowWarning(Resource.MSG_TITLE_WARNING, Resource.REGISTERED_DATA_NO_DATA_PRESENT);
                    return;
                }
            }
            #endregion

            // The schema is chosen by the reply's own Settings.Country, not by the Country
            // property. Any other country matches no case, so the fields keep their previous
            // values.
            switch ((CRSCountry)reply.Settings.Country)
            {
                case CRSCountry.Spain:
                case CRSCountry.France:
                    {

                        // Spain and France share one model. Deserialize throws
                        // InvalidOperationException on XML that does not fit MofisData, which ends
                        // in the request error dialog.
                        var serializer = new XmlSerializer(typeof(MofisData));
                        using TextReader reader = new StringReader(originalData);
                        MofisData mofisData = (MofisData)serializer.Deserialize(reader)!;

                        // Example: getriebe "A" with getriebe_detail "B" gives "A, B". A blank
                        // detail gives just getriebe, or "" when that is null.
                        Transmission = (!string.IsNullOrWhiteSpace(mofisData.getriebe_detail)) ? mofisData.getriebe + ", " + mofisData.getriebe_detail : mofisData.getriebe ?? "";
                        Propulsion = mofisData.antrieb;

                        // Zero or negative values count as absent and are shown blank; 1500 is
                        // shown as "1500".
                        EmptyWeight = (mofisData.leergewicht <= 0) ? string.Empty : $"{mofisData.leergewicht}";
                        TotalWeight = (mofisData.gesamtgewicht <= 0) ? string.Empty : $"{mofisData.gesamtgewicht}";

                        // Example: from 4200 and to 4500 are formatted with the FROM_TO resource.
                        // From 4200 with to 0 shows "4200", and from 0 shows blank even if to is
                        // positive. Width and Height below follow the same rule.
                        if (mofisData.length_from > 0 && mofisData.length_to > 0)
                        {
                            Length = String.Format(Resource.FROM_TO, mofisData.length_from, mofisData.length_to);
                        }
                        else
                        {
                            Length = mofisData.length_from > 0 ? $"{mofisData.length_from}" : string.Empty;
                        }

                        if (mofisData.width_from > 0 && mofisData.width_to > 0)
                        {
                            Width = String.Format(Resource.FROM_TO, mofisData.width_from, mofisData.width_to);
                        }
                        else
                        {
                            Width = mofisData.width_from > 0 ? $"{mofisData.width_from}" : string.Empty;
                        }

                        if (mofisData.height_from > 0 && mofisData.height_to > 0)
                        {
                            Height = String.Format(Resource.FROM_TO, mofisData.height_from, mofisData.height_to);
                        }
                        else
                        {
                            Height = mofisData.height_from > 0 ? $"{mofisData.height_from}" : string.Empty;
                        }
                        break;
                    }
                // This model carries single values, so each field is blank when zero or negative
                // and otherwise shown as is. Transmission and Propulsion are not set on this path
                // and keep their previous values.
                case CRSCountry.Netherlands:
                    {
                        var serializer = new XmlSerializer(typeof(RdwData));
                        using TextReader reader = new StringReader(originalData);
                        RdwData rdwData = (RdwData)serializer.Deserialize(reader)!;

                        EmptyWeight = (rdwData.MassaLeegVrtg <= 0) ? string.Empty : $"{rdwData.MassaLeegVrtg}";
                        TotalWeight = (rdwData.MassaBedrijfsklaar <= 0) ? string.Empty : $"{rdwData.MassaBedrijfsklaar}";

                        Length = (rdwData.Lengte <= 0) ? string.Empty : $"{rdwData.Lengte}";
                        Width = (rdwData.Breedte <= 0) ? string.Empty : $"{rdwData.Breedte}";
                        Height = (rdwData.Hoogte <= 0) ? string.Empty : $"{rdwData.Hoogte}";

                        break;
                    }
            }
        }

        #endregion

        #region RequestVrsApiInfo

        /// <summary>
        /// Builds the full request in order: settings first, which throw if the subscription fails
        /// to load, then the registration-id part, then both combined. regId is the RecId from the
        /// incoming message.
        /// </summary>
        private async Task<VrdDataRequestInfo?> CreateVrdRequestInfo(string regId)
        {
            VehicleRequestSettings? vehicleRequestSettings = await CreateVrdRequestSettings();

            VrdRequestInfo? vrdRequestInfo = new VrdRequestInfoBuilder()
                    .SetRegistrationId(regId)
                    .SetVrdVersion("1.0")
                    .Build();

            return new VrdDataRequestInfoBuilder()
                .SetVrdRequestInfo(vrdRequestInfo)
                .SetVrdRequestSettings(vehicleRequestSettings)
                .Build();
        }

        private async Task<VehicleRequestSettings?> CreateVrdRequestSettings()
        {
            return await CreateVehicleRequestSettingsAsync();
        }

        /// <summary>
        /// Loads subscription info online. Any non-zero result code becomes a thrown CRSException,
        /// which aborts the request and shows the error dialog through the continuation.
        /// </summary>
        private async Task<IActivation?> GetCurrentActivation()
        {
            var activation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, Preferences);
            int result = await activation.LoadSubscriptionInfo();
            if (result != 0)
            {
                throw CRSException.Create(result);
            }
            return activation;

        }
        #endregion

        #region CreateVrsApiRequest

        /// <summary>
        /// Device info, activation and database version are all fetched before the null check, so a
        /// subscription or database failure throws even when no device info exists. With null
        /// device info the method returns null settings.
        /// </summary>
        private async Task<VehicleRequestSettings?> CreateVehicleRequestSettingsAsync()
        {
            VehicleRequestSettings? vrsApiObject = null;

            var deviceInfo = _deviceInfoService.GetDeviceInfo();

            var activationInformationStore = await GetCurrentActivation();

            string _dbVersion = await _dataAccessService.GetCurrentDatabaseVersion();

            if (deviceInfo != null)
            {
                // Country and language are cast to int for the builder, and the identification
                // code is the subscription's DeviceID.
                vrsApiObject = new VehicleRequestSettingsDefaultBuilder()
                                        .SetCountry((int)Country)
                                        .SetCRSLanguage((int)Preferences.CRS_Language)
                                        .SetDatabaseVersion(_dbVersion)
                                        .SetSofwareVersion(deviceInfo.SoftwareVersion)
                                        .SetIdentificationCode(activationInformationStore.SubscriptionInfo.DeviceID)
                                        .SetDevice(deviceInfo.DeviceName)
                                        .SetOSVersion(deviceInfo.Platform.ToString())
                                        .Build();


            }
            return vrsApiObject;
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// A blank message is skipped without any dialog. Dispatcher.Invoke is needed because
        /// DeserializeToScreen calls this from the background task, and it blocks that task until
        /// the dialog call returns.
        /// </summary>
        private void InvokeShowWarning(string warningTitle, string warningMessage)
        {
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false, true, false);
                });
            }
        }

        /// <summary>
        /// Bound to CancelPopupCommand, and sends the mediator "GoBack" with no payload.
        /// </summary>
        private void onCancelPopup()
        {
            _crsMediatorService.Notify("GoBack", null);
        }

        /// <summary>
        /// Turns the result string back into text in three steps: Base64 to bytes, gzip
        /// decompression, then UTF-8 decoding. Invalid Base64 throws FormatException, and a payload
        /// that is not gzip throws InvalidDataException.
        /// </summary>
        public String DecodeAndDeflate(String vrsResponse)
        {
            using MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(vrsResponse));
            using GZipStream uncompress = new GZipStream(inputStream, CompressionMode.Decompress);
            using MemoryStream outputStream = new MemoryStream();
            {
                uncompress.CopyTo(outputStream);
            }

            // ToArray returns every byte written, whatever the stream position is after CopyTo.
            var originalData = outputStream.ToArray();

            return Encoding.UTF8.GetString(originalData);
        }


        #endregion
    }
}
