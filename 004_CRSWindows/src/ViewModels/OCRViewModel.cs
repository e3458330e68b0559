/*
 * Shows a live camera preview, crops the middle band of the current frame and sends it to a remote
 * OCR service to read a licence plate. Initialize subscribes to camera frames and
 * service-reachability changes, and Dispose undoes both. Each frame is rotated, converted and
 * stored in VideoImage, which in turn drives IsCameraStarted, IsLoading and whether the capture
 * command can run. A capture crops VideoImage, writes the crop to a temp file and reads that file
 * back for the request. The result is sent through the messenger, or a warning is shown, before
 * the mediator is told to navigate back unless the user cancelled.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AForge.Imaging.Filters;
using AForge.Video;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Reachability.Models;
using com.fennozo.CRS.Windows.Services.Transformations;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.ObneNex;
using com.fennozo.ObneNex.Api.Exceptions;
using com.fennozo.ObneNex.Http;
using com.fennozo.CRSOCRSBusinessEntities;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSAppConfiguration;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;

#endregion

namespace com.fennozo.CRS.Windows.ViewModels;

public class OCRViewModel : ViewModelBase
{
    private readonly ILogger<OCRViewModel> _logger;
    private readonly IFileSystemService _fileSystemService;
    private readonly ICRSMediatorService _mediatorService;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ITransformBitmapToImageSourceBusinessService _transformBitmapToImageSourceBusinessService;
    private readonly ITransformImageSourceToBitmapBusinessService _transformImageSourceToBitmapBusinessService;
    private readonly IVideoCaptureService _videoCaptureService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly IFennozoWebServicesAvailabilityBusinessService _fennozoServiceReachabilityBusinessService;
    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// Created in the constructor and recreated on demand; CancelOCR cancels it and sets it to
    /// null, which is how the request's finally block tells a user cancel from a normal finish.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Set in Dispose so that frames already queued to the dispatcher clear VideoImage instead of
    /// restoring a stale picture; Initialize resets it so the view model can be loaded again.
    /// </summary>
    private bool disposeCalled = false;
    /// <summary>
    /// Set only through SetOCRCountry; until then it holds the enum default. It selects both the
    /// request's Country value and which service endpoint is called.
    /// </summary>
    private CRSCountry _ocrCountry;
    private bool _isProcessOCRPictureCommandExecuting;
    private bool isCamaraStarted;
    private bool showNetworkWarning;
    private ImageSource _videoImage;
    /// <summary>
    /// Applied in place to every incoming frame before conversion, so the preview and the cropped
    /// capture share the same orientation.
    /// </summary>
    private RotateFlipType screenOrientation;

    public OCRViewModel(ILogger<OCRViewModel> logger, IFileSystemService fileSystemService,
        ICRSPreferenceService preferenceService,
        ICRSMediatorService mediatorService,
        IHttpClientFactory httpClientFactory,
        IDeviceHelperFunctions deviceHelperFunctions,
        IActivationHelperFunctions activationHelperFunctions,
        ITransformBitmapToImageSourceBusinessService transformBitmapToImageSourceBusinessService,
        ITransformImageSourceToBitmapBusinessService transformImageSourceToBitmapBusinessService,
        IVideoCaptureService videoCaptureService,
        IFennozoWebServicesAvailabilityBusinessService fennozoServiceReachabilityBusinessService,
        INotificationDialogService notificationDialogService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _mediatorService = mediatorService ?? throw new ArgumentNullException(nameof(mediatorService));
        _deviceHelperFunctions =
            deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _activationHelperFunctions = activationHelperFunctions ??
                                     throw new ArgumentNullException(nameof(activationHelperFunctions));
        _transformBitmapToImageSourceBusinessService = transformBitmapToImageSourceBusinessService ??
                                                       throw new ArgumentNullException(
                                                           nameof(transformBitmapToImageSourceBusinessService));
        _transformImageSourceToBitmapBusinessService = transformImageSourceToBitmapBusinessService ??
                                                       throw new ArgumentNullException(
                                                           nameof(transformImageSourceToBitmapBusinessService));
        _videoCaptureService = videoCaptureService ?? throw new ArgumentNullException(nameof(videoCaptureService));
        _fennozoServiceReachabilityBusinessService =
            fennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException();
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _notificationDialogService = notificationDialogService ??
                                     throw new ArgumentNullException(nameof(notificationDialogService));
        // Loading and unloading are bound to commands, so Initialize and Dispose can run
        // repeatedly over the view model's lifetime.
        LoadingCommand = new RelayCommand(Initialize);
        UnloadingCommand = new RelayCommand(Dispose);
        // The can-execute check reads IsLoading, so capture stays disabled until a frame has
        // arrived and while a request is running; OcrViewModel_PropertyChanged re-evaluates it.
        ProcessOCRPictureCommand = new RelayCommand(async () => await HandleOCRLicencePlateAsync(), () => !IsLoading);
        CancelCommand = new RelayCommand(CancelOCR);
        _cts = new CancellationTokenSource();

        PropertyChanged += OcrViewModel_PropertyChanged;
    }

    public RelayCommand LoadingCommand { get; }

    public RelayCommand UnloadingCommand { get; }

    public RelayCommand ProcessOCRPictureCommand { get; }

    public RelayCommand CancelCommand { get; }

    public bool IsProcessOCRPictureCommandExecuting
    {
        get => _isProcessOCRPictureCommandExecuting;
        // The MvvmLight Set raises PropertyChanged only when the value actually changes, which
        // feeds the IsLoading chain in OcrViewModel_PropertyChanged.
        set => Set(ref _isProcessOCRPictureCommandExecuting, value, false);
    }

    public bool IsCameraStarted
    {
        get => isCamaraStarted;

        set => Set(ref isCamaraStarted, value, false);
    }

    /// <summary>
    /// Computed rather than stored, so it raises no notification of its own;
    /// OcrViewModel_PropertyChanged raises it whenever either input changes.
    /// </summary>
    public bool IsLoading => !IsCameraStarted || IsProcessOCRPictureCommandExecuting;

    public bool ShowNetworkWarning
    {
        get { return showNetworkWarning; }
        set { Set(ref showNetworkWarning, value, false); }
    }

    public ImageSource VideoImage
    {
        get => _videoImage;
        set => Set(ref _videoImage, value, false);
    }

    public RotateFlipType Orientation
    {
        get => screenOrientation;
        set => Set(ref screenOrientation, value);
    }

    private void Initialize()
    {
        disposeCalled = false;
        _logger.LogInformation("Loading OCRViewModel");

        // Without a selected camera there is nothing to preview, so the user is warned and the
        // mediator navigates back before any events are attached.
        var preferences = _preferenceService.Load();

        if (preferences.SelectedCamera == null)
        {
            ShowWarning(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);
            _mediatorService.Notify("GoBack", null);
            return;
        }

        _videoCaptureService.SetupCapture(preferences.SelectedCamera);
        _videoCaptureService.NewFrameEvent += VideoSource_NewFrame;
        _videoCaptureService.StartCamera();

        // The initial value comes from the last fetched service list, so the warning is correct
        // before the first ServicesChanged event arrives.
        ShowNetworkWarning = _fennozoServiceReachabilityBusinessService.LastFetchedServices.None(service =>
            FennozoWebServicesAvailabilityBusinessService.ServiceIsReachable(service));

        _fennozoServiceReachabilityBusinessService.ServicesChanged += SetShowNetworkWarning;
    }

    private void SetShowNetworkWarning(object sender, FennozoWebServicesAvailabilityChangedEventArgs args)
    {
        // Recomputed from each event's service list with the same ServiceIsReachable test used in
        // Initialize.
        ShowNetworkWarning = args.Services.None(service => FennozoWebServicesAvailabilityBusinessService.ServiceIsReachable(service));
    }

    public void Dispose()
    {
        disposeCalled = true;
        _logger.LogInformation("Unloading OCRViewModel");


        // The frame handler is detached before the camera stops and the image is cleared, so no
        // new frame overwrites the cleared image.
        _videoCaptureService.NewFrameEvent -= VideoSource_NewFrame;
        _videoCaptureService.StopCamera();
        VideoImage = null;

        _fennozoServiceReachabilityBusinessService.ServicesChanged -= SetShowNetworkWarning;
    }

    private void OcrViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // These checks form a chain: a VideoImage change sets IsCameraStarted, that change or a
        // change to the executing flag raises IsLoading, and the IsLoading notification comes back
        // through this handler to refresh the command. Clearing VideoImage to null therefore
        // disables capture.
        if (e.PropertyName == GetPropertyName(() => VideoImage))
        {
            IsCameraStarted = VideoImage != null;
        }

        if (e.PropertyName == GetPropertyName(() => IsProcessOCRPictureCommandExecuting) ||
            e.PropertyName == GetPropertyName(() => IsCameraStarted))
        {
            RaisePropertyChanged(() => IsLoading);
        }

        if (e.PropertyName == GetPropertyName(() => IsLoading))
        {
            ProcessOCRPictureCommand.RaiseCanExecuteChanged();
        }
    }

    public void SetOCRCountry(object args)
    {
        // Any argument that is not a CRSCountry is ignored, and the previous country is kept.
        if (args is CRSCountry country)
        {
            _ocrCountry = country;
        }
    }

    #region Licenseplate OCR Service

    private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
    {
        var bitmap = eventArgs.Frame;
        // The frame is null-checked before rotating, but a null frame still reaches the conversion
        // service.
        bitmap?.RotateFlip(Orientation);

        // https://stackoverflow.com/questions/74135315/ui-not-updating-properly
        Application.Current.Dispatcher.Invoke(() =>
        {
            VideoImage = disposeCalled == false ? _transformBitmapToImageSourceBusinessService.Execute(bitmap) : null;
        });
    }

    private async Task HandleOCRLicencePlateAsync()
    {
        // Setting this flag makes IsLoading true, which disables the command and prevents
        // overlapping captures; the finally block clears it even when cropping, saving or the
        // request throws.
        IsProcessOCRPictureCommandExecuting = true;

        try
        {
            // Crop image
            var croppedImage = CropImage();

            // Save image in file
            SaveImage(croppedImage);

            // Send image to ocr
            await ProcessOCRPictureAsync();
        }
        finally
        {
            IsProcessOCRPictureCommandExecuting = false;
        }
    }

    private BitmapSource CropImage()
    {
        // The cast requires VideoImage to be a BitmapImage at runtime; otherwise it throws
        // InvalidCastException.
        var bitmap = _transformImageSourceToBitmapBusinessService.Execute((BitmapImage)VideoImage);

        // The crop keeps the central two thirds of the width and the middle third of the height.
        // For a 1200x900 frame, width is 800, height is 300, left is 200 and top is 300, which
        // gives the rectangle from (200,300) to (1000,600).
        var width = Convert.ToInt32(bitmap.Width * 2 / 3);
        var height = Convert.ToInt32(bitmap.Height / 3);
        var left = Convert.ToInt32(bitmap.Width / 6);
        var top = height;

        var cropImage = new Crop(new Rectangle(left, top, width, height));
        var newBitmap = cropImage.Apply(bitmap);

        return _transformBitmapToImageSourceBusinessService.Execute(newBitmap);
    }

    private void SaveImage(BitmapSource croppedImage)
    {
        // FileMode.Create overwrites the previous capture. ProcessOCRPictureAsync reads the same
        // temp path and file name, so the two must stay in step.
        using (var fileStream = new FileStream(_fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), "ocrpic.jpg"),
               FileMode.Create))
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(croppedImage));
            encoder.Save(fileStream);
        }
    }

    private async Task ProcessOCRPictureAsync()
    {
        _logger.LogInformation("ProcessOCRPictureAsync called");

        // A previous CancelOCR leaves this null, so a fresh source is created before the token is
        // used by the retrieve calls.
        if (_cts == null)
        {
            _cts = new CancellationTokenSource();
        }

        var preferences = _preferenceService.Load();
        var photoPath = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), "ocrpic.jpg");

        // Awaited before the request is built because IDCode is read from the activation's
        // subscription info.
        await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

        // If the file is missing, nothing is sent and no navigation is triggered.
        if (_fileSystemService.FileExists(photoPath))
        {
            try
            {
                var bytes = _fileSystemService.ReadAllBytes(photoPath);
                _logger.LogInformation($"Number plate image size: {bytes.Length}");
                // The service receives the image as one Base64 string;
                // Base64FormattingOptions.None means no line breaks are inserted.
                var encodedArray = Convert.ToBase64String(bytes, Base64FormattingOptions.None);

                var authentication = new BasicUserAuthentication("configapi",
                    "<ocr-service-password>");
                var ocrClient = new OCRServiceClient(_httpClientFactory, AppConfiguration.Instance.OcrServiceBaseAddress + "/CRSOCRService/api/", "v1", authentication);

                var encodedData = new NumberplateRequestEncodedData
                {
                    Country = (int)_ocrCountry,
                    IDCode = _activationHelperFunctions.Activation.SubscriptionInfo.DeviceID,
                    ImageBytes = encodedArray,
                    Locale = (int)preferences.CRS_Language,
                    CountryState = string.Empty
                };

                // Austria uses a separate endpoint whose result carries a list of candidate plates
                // instead of a single registration string.
                if (_ocrCountry == CRSCountry.Austria)
                {
                    await ProcessAustrianLicenseplateOCR(ocrClient, encodedData);
                }
                else
                {
                    await ProcessLicenseplateOCR(ocrClient, encodedData);
                }
            }
            catch (ServiceException ex)
            {
                _logger.LogError($"{ex.Message}, HttpStatusCode: {ex.HttpStatusCode}");
            }
            catch (TaskCanceledException ex)
            {
                _logger.LogError(ex.Message ?? "");
            }
            catch (OperationCanceledException ex)
            {
                _logger.LogError(ex.Message ?? "");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
            }
            finally
            {
                // After CancelOCR, _cts is null (or already cancelled), so this skips the second
                // navigation because CancelOCR has already sent GoBack.
                if (_cts != null && !_cts.IsCancellationRequested)
                {
                    _mediatorService.Notify("GetPreviousPage", null);
                }
            }
        }
    }

    private async Task ProcessLicenseplateOCR(OCRServiceClient ocrClient, 
        NumberplateRequestEncodedData encodedData)
    {
        _logger.LogInformation("sending request to OCR service");

        var result = await ocrClient.Numberplate.RetrieveAsync(encodedData, _cts.Token);
        
        // A null result ends quietly with no warning and no message; only an explicit no-match
        // result shows the warning.
        if (result != null)
        {
            if (result.HasMatches)
            {
                var bestMatch = result.TakeBestMatch();

                // The best match is sent as a PopToPreviousView message carrying its
                // RegistrationMatch; if TakeBestMatch returns null, nothing is sent or shown.
                if (bestMatch != null)
                {
                    _logger.LogInformation($"Best OCR match found: \"{bestMatch?.RegistrationMatch}\" Confidence: {bestMatch?.Confidence}");
	                MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this, bestMatch?.RegistrationMatch)));
                }
            }
            else
            {
                _logger.LogInformation("No OCR matches returned by server");
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.OCR_LICENCE_PLATE_NOT_RECOGNIZED);
            }
        }
    }
    
    private async Task ProcessAustrianLicenseplateOCR(OCRServiceClient ocrClient,
        NumberplateRequestEncodedData encodedData)
    {
        _logger.LogInformation("sending request to Austrian OCR service");

        var result = await ocrClient.Numberplate.RetrieveAustriaOCRAsync(encodedData, _cts.Token);

        if (result != null)
        {
            if (result.HasMatches)
            {
                var bestMatch = result.TakeBestMatch();

                // Checking Any() first also protects the log line, because Aggregate throws on an
                // empty sequence; with matches A and B it logs "A, B".
                if (bestMatch?.NumberplateMatches?.Any() == true)
                {
                    _logger.LogInformation($"Best OCR match found, Confidence: {bestMatch?.Confidence}. Possible matches: [{bestMatch?.NumberplateMatches?.Select(x => x.ToString()).Aggregate((a, b) => $"{a}, {b}")}] ");
                    // Unlike the general path, the whole candidate list is sent, so the receiver
                    // of PopToPreviousView must handle both a single string and a list.
                    MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this, bestMatch?.NumberplateMatches)));
                }
            }
            else
            {
                _logger.LogInformation("No OCR matches returned by server");
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.OCR_LICENCE_PLATE_NOT_RECOGNIZED);
            }
        }
    }

    private void CancelOCR()
    {
        // Cancelling stops any pending retrieve call through its token, and nulling the field
        // tells the running request's finally block not to navigate a second time.
        _cts?.Cancel();
        _cts = null;
        _mediatorService.Notify("GoBack", null);
    }

    /// <summary>
    /// Function for opening a warning dialog
    /// </summary>
    /// <param name="warningTitle">warningTitle</param>
    /// <param name="warningMessage">warningMessage</param>
    private void ShowWarning(string warningTitle, string warningMessage)
    {
        // Nothing is shown for an empty or whitespace message; the dialog is opened through the
        // dispatcher so this can be called from any thread.
        if (!string.IsNullOrWhiteSpace(warningMessage))
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _notificationDialogService.ShowDialog(
                   title: warningTitle,
                   message: warningMessage,
                   okButton: true,
                   showAsWarning: false);
            });
        }
    }

    #endregion


}
