/*
 * Reads QR codes from a live camera feed and turns a recognised code into a vehicle lookup.
 * Loading starts the preferred camera and subscribes VideoSource_NewFrame, which rotates each
 * frame, shows it and decodes it with ZXing on the UI thread. SubmitQRCodeAsync handles decoded
 * text one lookup at a time, strips the web scheme, and searches the preferred region first and
 * then with no region. A hit stops the camera through Dispose and shows results. A single
 * authorised vehicle opens graphics at once, while several are sorted and listed. Dispose runs on
 * unloading and after a successful lookup.
 */
using AForge.Video;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Transformations;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Drawing.Image;

namespace com.fennozo.CRS.Windows.ViewModels;

public class QRCodeSelectionViewModel : ViewModelBase, IDisposable
{
    private readonly ILogger _logger;
    private readonly ICRSPreferenceService _preferenceService;
    /// <summary>
    /// One reader instance is reused for every frame.
    /// </summary>
    private readonly BarcodeReaderGeneric _barcodeReader = new BarcodeReaderGeneric();
    private readonly IVideoCaptureService _videoCaptureService;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly ITransformBitmapToImageSourceBusinessService _transformBitmapToImageSourceBusinessService;
    private readonly IDataAccessServiceRouter _dataAccessService;
    private readonly VehicleLookupRecorder _lookups;

    /// <summary>
    /// The single code is raised when decoded text is blank after the scheme is stripped.
    /// </summary>
    private enum Errors : int
    {
        QRCODESELECTIONVIEWMODEL_SUBMITQRCODE_INVALID_QR_CODE = 21001,
    }

    /// <summary>
    /// Guards SubmitQRCodeAsync, so codes decoded while a lookup runs are ignored instead of
    /// starting parallel lookups.
    /// </summary>
    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set => Set(ref _isBusy, value);
    }

    private ObservableCollection<ManualSelectionItem>? _crsVehicleList;
    public ObservableCollection<ManualSelectionItem>? CrsVehicleList
    {
        get => _crsVehicleList;
        set => Set(ref _crsVehicleList, value);
    }

    private ImageSource videoImage;
    public ImageSource VideoImage
    {
        get => videoImage;
        set => Set(ref videoImage, value);
    }

    /// <summary>
    /// Applied in place to each incoming frame before it is displayed and decoded.
    /// </summary>
    private System.Drawing.RotateFlipType screenOrientation;
    public System.Drawing.RotateFlipType Orientation
    {
        get => screenOrientation;
        set => Set(ref screenOrientation, value);
    }

    private bool _isCameraPresent = true;
    public bool IsCameraPresent
    {
        get => _isCameraPresent;
        set => Set(ref _isCameraPresent, value);
    }

    /// <summary>
    /// False while the camera preview runs; set true once a lookup returns vehicles.
    /// </summary>
    private bool _isResultsVisible;
    public bool IsResultsVisible
    {
        get => _isResultsVisible;
        set => Set(ref _isResultsVisible, value);
    }

    public RelayCommand LoadingCommand { get; }
    public RelayCommand UnloadingCommand { get; }
    public RelayCommand<ManualSelectionItem> SelectedItemCommand { get; }

    public QRCodeSelectionViewModel(
        ILogger<QRCodeSelectionViewModel> logger,
        ICRSPreferenceService preferenceService,
        IVideoCaptureService videoCaptureService,
        IActivationHelperFunctions activationFunctions,
        INotificationDialogService notificationDialogService,
        ICRSMediatorService crsMediatorService,
        ITransformBitmapToImageSourceBusinessService transformBitmapToImageSourceBusinessService,
        IDataAccessServiceRouter dataAccessService,
        VehicleLookupRecorder lookups)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _videoCaptureService = videoCaptureService ?? throw new ArgumentNullException(nameof(videoCaptureService));
        _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _transformBitmapToImageSourceBusinessService = transformBitmapToImageSourceBusinessService ?? throw new ArgumentNullException(nameof(transformBitmapToImageSourceBusinessService));
        _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
        _lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));

        // Dispose is bound as the unloading command, so leaving the view stops the camera and
        // detaches the frame handler.
        LoadingCommand = new RelayCommand(Initialize);
        UnloadingCommand = new RelayCommand(Dispose);

        SelectedItemCommand = new RelayCommand<ManualSelectionItem>(OnItemTapped);

        CrsVehicleList = new ObservableCollection<ManualSelectionItem>();
    }

    /// <summary>
    /// Without a selected camera the user is warned and sent back to the main menu, and no capture
    /// or handler is set up. Otherwise the frame handler is attached before StartCamera is called.
    /// </summary>
    private void Initialize()
    {
        _logger.LogInformation("Loading QRCodeSelectionViewModel");

        if (_preferenceService.CRSPreferences.SelectedCamera == null)
        {
            ShowWarning(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);

            _crsMediatorService.Notify("GoToMainMenu");

            return;
        }

        _videoCaptureService.SetupCapture(_preferenceService.CRSPreferences.SelectedCamera);
        _videoCaptureService.NewFrameEvent += VideoSource_NewFrame;

        _videoCaptureService.StartCamera();
        IsResultsVisible = false;
    }

    /// <summary>
    /// Rotates the frame, then uses Dispatcher.Invoke to build, publish and decode the image on the
    /// UI thread. Because the lambda is async, Invoke returns at its first incomplete await.
    /// Decoding reads the bytes of the image's StreamSource, so the transform service must return a
    /// BitmapImage backed by a MemoryStream, or the cast throws InvalidCastException.
    /// </summary>
    private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
    {
        var bitmap = eventArgs.Frame;
        bitmap?.RotateFlip(Orientation);

        Application.Current.Dispatcher.Invoke(async () =>
        {
            BitmapImage imageSource = _transformBitmapToImageSourceBusinessService.Execute(bitmap);
            VideoImage = imageSource;
            await GetBarcodeFromFramesAsync(bitmap, ((System.IO.MemoryStream)imageSource.StreamSource).ToArray());
        });
    }

    private BitmapImage BitmapToImageSource(Bitmap bitmap)
    {
        using (var memory = new System.IO.MemoryStream())
        {
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
            memory.Position = 0;
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memory;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }

    /// <summary>
    /// Stops capture, detaches the frame handler and clears the preview image.
    /// </summary>
    public void Dispose()
    {
        _logger.LogInformation("Unloading QRCodeSelectionViewModel");

        _videoCaptureService.StopCamera();
        _videoCaptureService.NewFrameEvent -= VideoSource_NewFrame;
        VideoImage = null;
    }

    /// <summary>
    /// Decodes using the frame's width and height. A null result means no code in this frame, and
    /// nothing else happens.
    /// </summary>
    private async Task GetBarcodeFromFramesAsync(Bitmap bitmap, byte[] byteArray)
    {
        Result barcodeDecodeResult = _barcodeReader.Decode(byteArray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Unknown);

        if (barcodeDecodeResult is not null)
        {
            await SubmitQRCodeAsync(barcodeDecodeResult.Text);
        }
    }

    /// <summary>
    /// Items outside the licence only warn. A licensed vehicle is written into CRSVehicle.Instance
    /// before the navigation notice, so the instance already holds it.
    /// </summary>
    private void OnItemTapped(ManualSelectionItem manualSelectionItem)
    {
        if (manualSelectionItem == null)
        {
            return;
        }

        if (!manualSelectionItem.IsIncludedInLicense)
        {
            var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, message);
            return;
        }

        if (manualSelectionItem.ItemObject is Vehicle crsVehicle)
        {
            CRSVehicle.Instance.ModelRecId = crsVehicle.ModelRecId;
            CRSVehicle.Instance.IsAuthorizedForRescueSheet = crsVehicle.IsAuthorizedForRescueSheet;
            _crsMediatorService.Notify("GoToVehicleGraphics");
        }
    }

    private async Task SubmitQRCodeAsync(string qrText)
    {
        // A decoded frame that arrives during a lookup is dropped. The flag is reset in the
        // finally block even if the lookup or listing throws.
        if (IsBusy)
        {
            return;
        }

        IsBusy = true;
        try
        {

        qrText = qrText.Replace("http://", string.Empty).Replace("https://", string.Empty).TrimEnd('/');

        CrsVehicleList.Clear();

        var vehicles = default(IReadOnlyList<Vehicle>);
        if (!string.IsNullOrWhiteSpace(qrText))
        {
            vehicles = await _lookups.TrackVehiclesAsync(VehicleLookupMethod.QrCode, async () =>
            {
                // The preferred region is queried first. Only a null or empty answer triggers a
                // second query without a region, so regional matches win whenever there are any.
                var regional = await _dataAccessService.GetVehiclesByQrCode(qrText, _preferenceService.CRSPreferences.CRS_Region);
                if (regional == null || regional.Count == 0)
                    return await _dataAccessService.GetVehiclesByQrCode(qrText);
                return regional;
            });
            if (vehicles != null && vehicles.Count > 0)
            {
                // Stopping the camera here keeps further frames from being decoded while results
                // are shown.
                Dispose();
                IsResultsVisible = true;
            }
        }
        else
        {
            throw CRSException.Create((int)Errors.QRCODESELECTIONVIEWMODEL_SUBMITQRCODE_INVALID_QR_CODE);
        }

        if (vehicles != null && vehicles.Count > 0)
        {
            await LoadCrsVehicleListAsync(vehicles);
        }
        else
        {
            // An unrecognised code only warns. The camera keeps running, so scanning continues
            // with later frames.
            var warningMessage = Resource.MSG_QR_NOR_RECOGNIZED + " " + Resource.MSG_TRY_ANOTHER_SEARCH_METHOD;
            ShowWarning(Resource.CRS_CAMELCASE, warningMessage);
        }

        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task LoadCrsVehicleListAsync(IReadOnlyList<Vehicle> vehicles)
    {
        // Uses the already initialised Activation object. A nonzero status becomes a CRSException
        // carrying that code before anything is listed.
        var result = await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
        if (result != 0)
        {
            throw CRSException.Create(result);
        }

        var relevantVehiclesToAdd = new List<ManualSelectionItem>();

        foreach (var vehicle in vehicles)
        {
            // The placeholder caption is written into the Vehicle itself, not only into the list
            // item.
            if (string.IsNullOrEmpty(vehicle.VehicleModelInfo.ModelInfoName))
            {
                vehicle.VehicleModelInfo.ModelInfoName = Resource.EMPTY_MODEL_INFO_CAPTION;
            }

            // A single result skips the sorted list. An unauthorised vehicle only warns and
            // nothing is listed. An authorised one is added, stored in CRSVehicle.Instance, and
            // navigation starts, so relevantVehiclesToAdd stays empty.
            if (vehicles.Count == 1)
            {
                if (!vehicle.IsAuthorizedForRescueSheet)
                {
                    var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                    ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, message);
                    return;
                }

                CrsVehicleList.Add(new ManualSelectionItem
                {
                    ItemObject = vehicle,
                    ItemDescription = vehicle.ToString(),
                    IsIncludedInLicense = vehicle.IsAuthorizedForRescueSheet
                });

                CRSVehicle.Instance.ModelRecId = (uint)vehicle.ModelRecId;
                CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;
                _crsMediatorService.Notify("GoToVehicleGraphics");
            }
            else if (vehicle.VehicleRegion != _preferenceService.CRSPreferences.CRS_Region)
            {
                relevantVehiclesToAdd.Add(new ManualSelectionItem
                {
                    ItemObject = vehicle,
                    ItemDescription = vehicle.ToString() + $" ({vehicle.VehicleRegion.ToString().Replace("DB_REGION_", "") })",
                    IsIncludedInLicense = vehicle.IsAuthorizedForRescueSheet
                });
            }
            else
            {
                relevantVehiclesToAdd.Add(new ManualSelectionItem
                {
                    ItemObject = vehicle,
                    ItemDescription = vehicle.ToString(),
                    IsIncludedInLicense = vehicle.IsAuthorizedForRescueSheet
                });
            }
        }

        // Collected items are appended in order of description text, so out-of-region entries sort
        // among the rest by their base description.
        if (relevantVehiclesToAdd.Count > 0)
        {
            foreach (var relevantVehicle in relevantVehiclesToAdd.OrderBy(x => x.ItemDescription).ToList())
            {
                CrsVehicleList.Add(relevantVehicle);
            }
        }
    }

    /// <summary>
    /// Blank messages are dropped, and the dialog is shown through the dispatcher so callers need
    /// not be on the UI thread.
    /// </summary>
    private void ShowWarning(string warningTitle, string warningMessage)
    {
        if (!string.IsNullOrWhiteSpace(warningMessage))
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false);
            });
        }
    }
}
