/*
 * Runs a camera-based VIN scanner. Loading starts the selected camera and hooks its frame event.
 * Each frame is shown as the live preview and decoded with ZXing. The first decoded text that has
 * 17 characters, or 18 with a leading i or I, is normalized and sent back through the messenger,
 * and later frames are ignored. The CompositeDisposable built on load acts as the on/off switch:
 * disposing it unhooks the frame handler and stops the camera, and frames are handled only while
 * it is not disposed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Disposables;
using System.Windows;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Transformations;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ZXing;
using ZXing.Common;

namespace com.fennozo.CRS.Windows.ViewModels;

public class BarCodeScannerViewModel : ViewModelBase, IDisposable
{
    private readonly BarcodeReaderGeneric _barcodeReader = new();
    private readonly ILogger _logger;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IVideoCaptureService _videoCaptureService;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly ITransformBitmapToImageSourceBusinessService _transformBitmapToImageSourceBusinessService;
    /// <summary>
    /// Kept equal to VideoImage == null by the PropertyChanged handler, so it is true until the
    /// first frame is shown and true again after unload.
    /// </summary>
    private bool isCameraNotStarted = true;
    /// <summary>
    /// Null before the first load, recreated on every load that finds a camera, and disposed on
    /// unload or reload; its IsDisposed state gates all frame handling.
    /// </summary>
    private CompositeDisposable? _disposables;
    private CRSPreferences? _preferences;
    /// <summary>
    /// Set on the first valid VIN so later frames neither update the preview nor send a second
    /// message; Initialize resets it.
    /// </summary>
    private bool _isValidVinFound;
    private System.Windows.Media.ImageSource? _videoImage;
    private RotateFlipType screenOrientation;

    public BarCodeScannerViewModel(ILogger<BarCodeScannerViewModel> logger,
        ICRSPreferenceService preferenceService,
        IVideoCaptureService videoCaptureService,
        IDeviceHelperFunctions deviceHelperFunctions,
        INotificationDialogService notificationDialogService,
        ICRSMediatorService crsMediatorService,
        ITransformBitmapToImageSourceBusinessService transformBitmapToImageSourceBusinessService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _videoCaptureService = videoCaptureService ?? throw new ArgumentNullException(nameof(videoCaptureService));
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _transformBitmapToImageSourceBusinessService = transformBitmapToImageSourceBusinessService ?? throw new ArgumentNullException(nameof(transformBitmapToImageSourceBusinessService));

        LoadingCommand = new RelayCommand(Initialize);
        UnloadingCommand = new RelayCommand(Dispose);

        PropertyChanged += BarcodeScannerViewModel_PropertyChanged;
    }

    public System.Windows.Media.ImageSource? VideoImage
    {
        get => _videoImage;
        set => Set(ref _videoImage, value);
    }

    public bool IsCameraNotStarted
    {
        get => isCameraNotStarted;
        set => Set(ref isCameraNotStarted, value);
    }

    public RotateFlipType Orientation
    {
        get => screenOrientation;
        set => Set(nameof(Orientation), ref screenOrientation, value);
    }

    public RelayCommand LoadingCommand { get; }

    public RelayCommand UnloadingCommand { get; }

    /// <summary>
    /// Handles every captured frame. The frame is cloned into a CameraFrame first. The preview
    /// update runs through Dispatcher.Invoke, which blocks until the UI thread finishes, so the
    /// clone is still alive while it is converted. Decoding then runs on the thread that raised the
    /// event, and the clone is disposed afterwards.
    /// </summary>
    private void UpdateVideoImageAndScan(object sender, AForge.Video.NewFrameEventArgs eventArgs)
    {
        var cameraFrame = new CameraFrame(eventArgs.Frame);
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (cameraFrame.Bitmap != null)
            {
                if (_disposables is { IsDisposed: false } && !_isValidVinFound)
                {
                    try
                    {
                        VideoImage = ToBitImageSource(cameraFrame.Bitmap);
                    }
                    catch (Exception ex)
                    {
                        // A conversion failure ends the scan: it is logged, a warning is shown and
                        // the mediator is told to go back.
                        DisplayWarningAndNavigateToPreviousPage(ex);
                    }
                }
            }
        });

        //Determine if the camera has found a valid VIN number
        Result? result = ToBarCodeReadResult(cameraFrame);
        cameraFrame.Bitmap.Dispose();
        if (IsValidVin(result))
        {
            // Checked again so that nothing is sent after unload or after an earlier frame already
            // matched.
            if (_disposables is not { IsDisposed: false } || _isValidVinFound)
            {
                return;
            }

            _isValidVinFound = true;
            // FormatVin accepts exactly the shapes that IsValidVin accepted, so it cannot return
            // null here.
            var barcodeMessage = new BarcodeMessage(this, FormatVin(result!.Text));
            NavigateToPreviousPage(barcodeMessage);
        }
    }

    /// <summary>
    /// Bound to LoadingCommand. Without a selected camera it warns and goes back before touching
    /// capture. Otherwise each teardown step is added to the fresh composite just before its
    /// matching setup step, so unload both unhooks the handler and stops the camera.
    /// </summary>
    private void Initialize()
    {
        _isValidVinFound = false;
        _logger.LogInformation("Loading BarCodeScannerViewModel");

        _preferences = _preferenceService.Load();
        if (_preferences.SelectedCamera == null)
        {
            ShowWarning(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);
            NavigateToPreviousPage();
            return;
        }

        _videoCaptureService.SetupCapture(_preferences.SelectedCamera);

        // Disposing the earlier session first means a repeated load does not leave a second
        // handler attached.
        _disposables?.Dispose();
        _disposables = new CompositeDisposable();

        Disposable.Create(() => _videoCaptureService.NewFrameEvent -= UpdateVideoImageAndScan).DisposeWith(_disposables);
        _videoCaptureService.NewFrameEvent += UpdateVideoImageAndScan;

        Disposable.Create(_videoCaptureService.StopCamera).DisposeWith(_disposables);
        _videoCaptureService.StartCamera();
    }

    private void BarcodeScannerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == GetPropertyName(() => VideoImage))
        {
            IsCameraNotStarted = VideoImage == null;
        }
    }

    private System.Windows.Media.Imaging.BitmapImage ToBitImageSource(Bitmap bitmap)
    {
        _transformBitmapToImageSourceBusinessService.TryExecute(bitmap, out System.Windows.Media.Imaging.BitmapImage? imageSourceResult);
        return imageSourceResult!;
    }

    private void DisplayWarningAndNavigateToPreviousPage(Exception exception)
    {
        _logger.LogError(exception, nameof(BarCodeScannerViewModel) + " throw exception: " + exception.Message);
        ShowWarning(Resource.CRS_CAMELCASE, $"{Resource.AN_ERROR_OCCURRED} {Environment.NewLine} {Resource.NO_CAMERA_AVAILABLE}");
        NavigateToPreviousPage();
    }

    /// <summary>
    /// Normalizes an accepted VIN to upper case. For example, the 18-character "iabc12345678901234"
    /// drops its leading i and becomes "ABC12345678901234", which has 17 characters. Any other
    /// length yields null.
    /// </summary>
    private static string? FormatVin(string vin) => vin switch
    {
        { Length: 17 } => vin.ToUpperInvariant(),
        { Length: 18 } when vin.StartsWith("i", StringComparison.InvariantCultureIgnoreCase) => vin[1..].ToUpperInvariant(),
        _ => null
    };

    private static bool IsValidVin(Result? result)
    {
        return result != null && IsValidVin(result.Text);
    }

    private static bool IsValidVin(string vin) => vin switch
    {
        { Length: 17 } => true,
        { Length: 18 } when vin.StartsWith("i", StringComparison.InvariantCultureIgnoreCase) => true,
        _ => false,
    };

    /// <summary>
    /// Decodes the frame's BMP-encoded bytes using the clone's width and height; ZXing returns null
    /// when it finds no barcode.
    /// </summary>
    private Result? ToBarCodeReadResult(CameraFrame frame) => _barcodeReader.Decode(frame.ByteArray, frame.Bitmap.Width, frame.Bitmap.Height, RGBLuminanceSource.BitmapFormat.Unknown);

    /// <summary>
    /// Bound to UnloadingCommand. Disposing the composite unhooks the frame handler and stops the
    /// camera, and clearing VideoImage sets IsCameraNotStarted back to true.
    /// </summary>
    public void Dispose()
    {
        _logger.LogInformation("Unloading BarCodeScannerViewModel");
        _disposables?.Dispose();
        VideoImage = null;
    }

    /// <summary>
    /// Blank messages are dropped; the dialog opens through Dispatcher.Invoke so that callers on
    /// any thread reach the UI thread.
    /// </summary>
    private void ShowWarning(string? warningTitle, string? warningMessage)
    {
        if (string.IsNullOrWhiteSpace(warningMessage))
        {
            return;
        }

        Application.Current.Dispatcher.Invoke(() => { _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false, true, false); });
    }

    private void NavigateToPreviousPage()
    {
        _crsMediatorService.Notify("GoBack", null);
    }

    /// <summary>
    /// On success, pops the view through the MVVM Light messenger, carrying the payload, which here
    /// is the BarcodeMessage holding the VIN.
    /// </summary>
    private void NavigateToPreviousPage<T>(T payload)
    {
        MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this, payload!)));
    }
}

/// <summary>
/// Holds a snapshot of one camera frame. Bitmap is a clone that the frame handler disposes.
/// ByteArray is the passed bitmap encoded as a BMP stream, headers included. A null bitmap throws
/// from the Bitmap initializer, which runs first.
/// </summary>
public struct CameraFrame(Bitmap bitmap)
{
    public readonly Bitmap Bitmap { get; } = bitmap == null ? throw new ArgumentNullException(nameof(bitmap)) : (Bitmap)bitmap.Clone();
    public readonly byte[] ByteArray { get; } = ToByteArray(bitmap);
    public int Height = bitmap.Height;
    public int Width = bitmap.Width;

    private static byte[] ToByteArray(Bitmap bitmap)
    {
        using var ms = new System.IO.MemoryStream();
        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
        return ms.ToArray();
    }
}
