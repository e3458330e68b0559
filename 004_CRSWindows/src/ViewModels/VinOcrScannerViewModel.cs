/*
 * Runs a camera screen that reads a VIN from the picture. Loading sets up the chosen camera, turns
 * each non-null frame into a rotated bitmap copy shown as a live preview, and keeps the newest
 * one. Taking a picture stops the camera, crops a middle band of that frame, sends it as a BMP
 * stream to the OCR service, and sends the highest-confidence VIN back with the previous view. The
 * camera stop action, the frame subscription and each OCR cancellation share one
 * CompositeDisposable, so Dispose ends them together. A network warning flag follows the
 * reachability service's service list.
 */
using AForge.Imaging.Filters;
using AForge.Video;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.Camera;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.AzureComputerVision;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Reachability.Models;
using com.fennozo.CRS.Windows.Services.Transformations;
using com.fennozo.CRSGlobals;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public partial class VinOcrScannerViewModel : ViewModelBase, IDisposable
    {
        #region Services

        private readonly ILogger _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IVideoCaptureService _videoCaptureService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly ITransformBitmapToImageSourceBusinessService _transformBitmapToImageSourceBusinessService;
        private readonly IVinOcrBusinessService _vinOcrBusinessService;
        /// <summary>
        /// Built once in the constructor but only live while subscribed: subscribing attaches a
        /// NewFrameEvent handler and disposing the subscription detaches it.
        /// </summary>
        private readonly IObservable<(Bitmap, byte[])> frameStream;
        private readonly IFennozoWebServicesAvailabilityBusinessService _fennozoServiceReachabilityBusinessService;

        #endregion

        #region Members

        private CRSPreferences _preferences;
        /// <summary>
        /// Owned here: the frame subscription disposes the frame this replaces, and ImageToVinCode
        /// crops whatever is held when the picture is taken.
        /// </summary>
        private Bitmap _latestFrame;
        private BitmapSource _videoImage;
        private bool isTakePictureCommandExecuting;
        private bool isCamaraStarted;
        /// <summary>
        /// Replaced on each Initialize; ImageToVinCode adds a cancellation to it, so disposing it
        /// also cancels a pending OCR request.
        /// </summary>
        private CompositeDisposable disposables = new();
        private bool showNetworkWarning;
        /// <summary>
        /// Applied with RotateFlip to every frame before it is shown or cropped.
        /// </summary>
        private RotateFlipType screenOrientation;

        #endregion

        #region Properties

        public BitmapSource VideoImage
        {
            get
            {
                return _videoImage;
            }

            set
            {
                Set(ref _videoImage, value);
            }
        }

        public bool IsTakePictureCommandExecuting
        {
            get => isTakePictureCommandExecuting;
            set => Set(ref isTakePictureCommandExecuting, value);
        }

        public bool IsCameraStarted
        {
            get => isCamaraStarted;
            set => Set(ref isCamaraStarted, value);
        }

        /// <summary>
        /// Has no setter, so its change notice is raised by VinOcrScannerViewModel_PropertyChanged.
        /// For example, the first non-null VideoImage sets IsCameraStarted, which raises IsLoading,
        /// which re-evaluates whether TakePictureCommand can run.
        /// </summary>
        public bool IsLoading => !IsCameraStarted || IsTakePictureCommandExecuting;


        public bool ShowNetworkWarning
        {
            get => showNetworkWarning;
            set => Set(ref showNetworkWarning, value);
        }

        public RotateFlipType Orientation
        {
            get => screenOrientation;
            set => Set(ref screenOrientation, value);
        }

        #endregion

        #region Commands

        public RelayCommand LoadingCommand { get; }

        public RelayCommand UnloadingCommand { get; }

        public RelayCommand CancelCommand { get; }

        public RelayCommand TakePictureCommand { get; }

        #endregion

        #region Constructor

        public VinOcrScannerViewModel(ILogger<VinOcrScannerViewModel> logger, ICRSPreferenceService preferenceService, IVideoCaptureService videoCaptureService, IDeviceHelperFunctions deviceHelperFunctions, INotificationDialogService notificationDialogService, ICRSMediatorService crsMediatorService, ITransformBitmapToImageSourceBusinessService transformBitmapToImageSourceBusinessService, IVinOcrBusinessService vinOcrBusinessService, IFennozoWebServicesAvailabilityBusinessService fennozoServiceReachabilityBusinessService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _videoCaptureService = videoCaptureService ?? throw new ArgumentNullException(nameof(videoCaptureService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _transformBitmapToImageSourceBusinessService = transformBitmapToImageSourceBusinessService ?? throw new ArgumentNullException(nameof(transformBitmapToImageSourceBusinessService));
            _vinOcrBusinessService = vinOcrBusinessService ?? throw new ArgumentNullException(nameof(vinOcrBusinessService));
            _fennozoServiceReachabilityBusinessService = fennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException();
            LoadingCommand = new RelayCommand(Initialize);
            UnloadingCommand = new RelayCommand(Dispose);
            TakePictureCommand = new RelayCommand(async () => await ImageToVinCode(), () => !IsLoading);
            CancelCommand = new RelayCommand(NavigateToPreviousPage);

            // Null frames are filtered out before ToBitmapAndByteArray clones them, and that
            // conversion runs on the thread raising the event.
            frameStream = Observable.FromEventPattern<NewFrameEventHandler, NewFrameEventArgs>(
                handler => _videoCaptureService.NewFrameEvent += handler,
                handler => _videoCaptureService.NewFrameEvent -= handler)
                .Where(@event => @event.EventArgs.Frame != null)
                .Select(ToBitmapAndByteArray);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Run by LoadingCommand. Capture is set up before subscribing, and the camera starts only
        /// after the subscription exists, so early frames are not missed.
        /// </summary>
        private void Initialize()
        {
            _preferences = _preferenceService.Load();

            // Without a selected camera the user is warned and sent back, and nothing is
            // subscribed.
            if (_preferences.SelectedCamera == null)
            {
                ShowWarning(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);
                NavigateToPreviousPage();
                return;
            }

            _videoCaptureService.SetupCapture(_preferences.SelectedCamera);

            // Drops the set from a previous load so a repeated load does not keep a second frame
            // subscription.
            disposables?.Dispose();

            disposables = new();

            // Makes disposing the set stop the camera as well.
            Disposable.Create(_videoCaptureService.StopCamera).DisposeWith(disposables);

            // ObserveOn moves each frame to the UI thread before VideoImage, a bound property, is
            // set.
            frameStream
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                image =>
                {
                    // If conversion yields null, the previous preview stays.
                    VideoImage = image.Item1 != null ? ToBitImageSource(image.Item1) ?? VideoImage : VideoImage;
                    var previousFrame = _latestFrame;
                    _latestFrame = image.Item1;
                    // The old frame is disposed only when it is a different instance, so the held
                    // frame stays usable for cropping.
                    if (previousFrame != null && !ReferenceEquals(previousFrame, _latestFrame))
                    {
                        previousFrame.Dispose();
                    }
                },
                DisplayWarningAndNavigateToPreviousPage,
                Dispose
                ).DisposeWith(disposables);

            _videoCaptureService.StartCamera();

            PropertyChanged += VinOcrScannerViewModel_PropertyChanged;

            // True when no fetched service is reachable, including when the list is empty.
            ShowNetworkWarning = !_fennozoServiceReachabilityBusinessService.LastFetchedServices.Any(FennozoWebServicesAvailabilityBusinessService.ServiceIsReachable);

            // Detached again in Dispose.
            _fennozoServiceReachabilityBusinessService.ServicesChanged += SetShowNetworkWarning;
        }

        private void SetShowNetworkWarning(object sender, FennozoWebServicesAvailabilityChangedEventArgs args)
        {
            ShowNetworkWarning = !args.Services
                .Any(FennozoWebServicesAvailabilityBusinessService.ServiceIsReachable);
        }

        /// <summary>
        /// Chains notices: VideoImage sets IsCameraStarted; IsCameraStarted or
        /// IsTakePictureCommandExecuting raises IsLoading; IsLoading refreshes the command's
        /// can-execute state.
        /// </summary>
        private void VinOcrScannerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ObservableObject.GetPropertyName(() => VideoImage))
            {
                IsCameraStarted = VideoImage != null;
            }

            if (e.PropertyName == ObservableObject.GetPropertyName(() => IsTakePictureCommandExecuting) || e.PropertyName == ObservableObject.GetPropertyName(() => IsCameraStarted))
            {
                RaisePropertyChanged(() => IsLoading);
            }
            else if (e.PropertyName == ObservableObject.GetPropertyName(() => IsLoading))
            {
                TakePictureCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Private Methods

        private BitmapImage? ToBitImageSource(Bitmap bitmap)
        {
            // The success flag is ignored; the out value is returned as is, and the caller treats
            // null as a failed conversion.
            _transformBitmapToImageSourceBusinessService.TryExecute(bitmap, out var bitmapSource);

            return bitmapSource;
        }

        /// <summary>
        /// Needs Initialize first, since without a held frame it only logs.
        /// </summary>
        private async Task ImageToVinCode()
        {
            if(_latestFrame is null)
            {
                _logger.LogError($"{nameof(_latestFrame)} is null.");
                return;
            }
            // Setting this makes IsLoading true and disables the command until the finally block.
            IsTakePictureCommandExecuting = true;
            // Stopping the camera freezes the held frame, because no newer frame can replace or
            // dispose it during the request.
            _videoCaptureService.StopCamera();
            // Starts empty so any failure below ends in the "not recognized" branch.
            var foundVins = Enumerable.Empty<VinOcrResult>().ToList();

            Bitmap bitmapForOCR = CropImage(_latestFrame);

            using var stream = BitmapToStream(bitmapForOCR);

            try
            {
                // Disposing the set on unload cancels this token; each press adds another one.
                var cancellationDispose = new CancellationDisposable().DisposeWith(disposables);
                foundVins = await _vinOcrBusinessService.GetVinResults(stream, cancellationDispose.Token);
                ShowNetworkWarning = false;
            }
            catch (OperationCanceledException ex)
            {
                // When the cancel came from unloading, the page is already going away, so
                // navigation is skipped.
                if (!disposables.IsDisposed)
                {
                    NavigateToPreviousPage();
                }
                return;
            }
            catch (HttpRequestException ex) when (ex.InnerException is System.Net.Sockets.SocketException socketException && socketException.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound)
            {
                ShowNetworkWarning = true;
                _logger.LogWarning($"{nameof(_vinOcrBusinessService.GetVinResults)} throw {typeof(HttpRequestException).Name} with {System.Net.Sockets.SocketError.HostNotFound}");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Exception occurred during requesting text results for a picture");
            }
            finally
            {
                // Runs even on the cancel path's return, so the flag never stays set.
                IsTakePictureCommandExecuting = false;
            }            

            // No VIN found: warn and restart the camera so the user can try again.
            if (foundVins.None())
            {
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.OCR_VIN_NOT_RECOGNIZED);
                _videoCaptureService.StartCamera();
                return;
            }

            var selectedVin = foundVins.MaxBy(vin => vin.Confidence);

            // Removes the i if it is the first character in a 18 character vin
            selectedVin = new VinOcrResult(FormatVin(selectedVin.Vin), selectedVin.Confidence);

            // Lists every candidate for the log, not only the chosen one.
            var detectedVins = foundVins.Select(vin => $"{{ Vin = {vin.Vin}; Confidence = {vin.Confidence} }}").StringJoin(", ");

            _logger.LogInformation($"selected vin: {{ Vin = {selectedVin.Vin}; Confidence = {selectedVin.Confidence} }} Detected vins: {detectedVins}");

            // The VIN goes back as the payload of the previous-view message, unlike a plain
            // cancel.
            var vinMessage = new VinMessage(this, selectedVin);
            NavigateToPreviousPage(vinMessage);
        }

        /// <summary>
        /// Keeps the middle two thirds of the width and middle third of the height. For a 1200x900
        /// frame: width 800, height 300, left 200, top 300. Integer division truncates, so a
        /// 1000-pixel width gives 666.
        /// </summary>
        private Bitmap CropImage(Bitmap bitmap)
        {
            var newWidth = Convert.ToInt32(bitmap.Width * 2 / 3);
            var newHeight = Convert.ToInt32(bitmap.Height / 3);

            bitmap = new Crop(
                    new System.Drawing.Rectangle(Convert.ToInt32(bitmap.Width / 6),
                                                newHeight,
                                                newWidth,
                                                newHeight)
                    ).Apply(bitmap);
            return bitmap;
        }

        /// <summary>
        /// Encodes as BMP and rewinds to 0 so the reader starts at the first byte; the caller
        /// disposes the stream.
        /// </summary>
        private static MemoryStream BitmapToStream(Bitmap bitmap)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Error handler of the frame stream; after an error the subscription gets no more frames.
        /// </summary>
        private void DisplayWarningAndNavigateToPreviousPage(Exception exception)
        {
            _logger.LogError(exception, "frameStream throw exception: " + exception.Message);
            ShowWarning(Resource.CRS_CAMELCASE, $"{Resource.AN_ERROR_OCCURRED} {System.Environment.NewLine} {Resource.NO_CAMERA_AVAILABLE}");
            NavigateToPreviousPage();
        }

        private static string? FormatVin(string? vin)
        {
            return vin switch
            {
                { Length: 17 } => vin.ToUpperInvariant(),
                { Length: 18 } => vin.StartsWith("i", StringComparison.InvariantCultureIgnoreCase) ? vin[1..].ToUpperInvariant() : null,
                _ => null,
            };
        }

        private (Bitmap, byte[]) ToBitmapAndByteArray(System.Reactive.EventPattern<NewFrameEventArgs> @event)
        {
            // The clone is an own copy that can be rotated and kept after the event handler
            // returns.
            var image = (Bitmap)@event.EventArgs.Frame.Clone();
            image.RotateFlip(Orientation);
            byte[] imageByteArray = ToByteArray(image);
            return (image, imageByteArray);
        }

        private byte[] ToByteArray(Bitmap bitmap)
        {
            _transformBitmapToImageSourceBusinessService.TryExecute(bitmap, out var bitmapSource);
            // Relies on the produced image being backed by a MemoryStream; the cast fails
            // otherwise.
            return ((MemoryStream)bitmapSource.StreamSource).ToArray();
        }

        /// <summary>
        /// Run by UnloadingCommand and when the frame stream completes. Disposing the set stops the
        /// camera, ends the frame subscription and cancels a pending OCR request. PropertyChanged
        /// is detached last so clearing VideoImage still clears IsCameraStarted and disables the
        /// command.
        /// </summary>
        public void Dispose()
        {
            _logger.LogInformation("Unloading VinOcrScannerViewModel");
            disposables?.Dispose();
            VideoImage = null!;
            _fennozoServiceReachabilityBusinessService.ServicesChanged -= SetShowNetworkWarning;
            PropertyChanged -= VinOcrScannerViewModel_PropertyChanged;
        }

        /// <summary>
        /// Blank messages are dropped. The dialog is shown through the UI dispatcher because
        /// callers may run off the UI thread, and Invoke waits for it.
        /// </summary>
        private void ShowWarning(string warningTitle, string warningMessage)
        {
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    _notificationDialogService.ShowDialog(warningTitle, warningMessage);
                });
            }
        }

        /// <summary>
        /// Goes back through the mediator with no result.
        /// </summary>
        private void NavigateToPreviousPage() => _crsMediatorService.Notify("GoBack");

        /// <summary>
        /// Goes back through the MVVM Light messenger, carrying this view model as sender along
        /// with the payload.
        /// </summary>
        private void NavigateToPreviousPage<T>(T payload)
        {
            var message = new GenericMessage<PopToPreviousView>(new(this, payload));
            MessengerInstance.Send(message);
        }
        #endregion
    }
}
