/*
 * Shows a live camera feed and lets the user capture, view and delete still pictures for a
 * handover form. LoadingCommand starts the selected camera and subscribes to its frame event, and
 * UnloadingCommand stops it and unsubscribes, so the two are meant to run as a pair. Each incoming
 * frame is handled according to ActivePictureMode: it is rendered in camera mode, captured into
 * Pictures in take-picture mode, and ignored while a stored picture is shown. The commands only
 * switch the mode or the selected picture, and the frame handler does the actual capture.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AForge.Video;
using com.fennozo.CRSSubscription.Extensions;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Transformations;
using GalaSoft.MvvmLight;
using CRS.Fennozo.Resources.Windows;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    /// <summary>
    /// Pictures is the state shared with the parent form view model, which reads it on submit and
    /// refills it through Reset or Load.
    /// </summary>
    public class AttachMediaViewModel : ViewModelBase
    {
        private readonly IVideoCaptureService _videoCaptureService;
        private readonly ITransformBitmapToImageSourceBusinessService _transformBitmapToImageSourceBusinessService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;

        public ObservableCollection<PictureModel> Pictures { get; set; }

        //For switching the UI
        private PictureMode _activePictureMode;
        public PictureMode ActivePictureMode
        {
            get => _activePictureMode;
            set { Set(ref _activePictureMode, value); }
        }

        //Displayed image
        private ImageSource _currentFrame;
        public ImageSource CurrentFrame
        {
            get => _currentFrame;
            set { Set(ref _currentFrame, value); }
        }
        //Currently displayed picture (might be null if on camera feed)
        private PictureModel _currentPicture;

        public RelayCommand TakePictureCommand { get; }
        public RelayCommand<string> ShowPictureCommand { get; }
        public RelayCommand DeletePictureCommand { get; }
        public RelayCommand ShowCameraCommand { get; }

        public RelayCommand LoadingCommand { get; }
        public RelayCommand UnloadingCommand { get; }

        public AttachMediaViewModel(
            IVideoCaptureService videoCaptureService,
            ITransformBitmapToImageSourceBusinessService transformBitmapToImageSourceBusinessService,
            ICRSPreferenceService preferenceService,
            ICRSMediatorService crsMediatorService,
            INotificationDialogService notificationDialogService
            )
        {
            _videoCaptureService = videoCaptureService;
            _transformBitmapToImageSourceBusinessService = transformBitmapToImageSourceBusinessService;
            _preferenceService = preferenceService;
            _crsMediatorService = crsMediatorService;
            _notificationDialogService = notificationDialogService;
            TakePictureCommand = new RelayCommand(() => TakePicture());
            ShowPictureCommand = new RelayCommand<string>(id => ShowPicture(id));
            DeletePictureCommand = new RelayCommand(() => DeletePicture());
            ShowCameraCommand = new RelayCommand(() => ShowCamera());

            Pictures = new ObservableCollection<PictureModel>();

            LoadingCommand = new RelayCommand(Initialize);
            UnloadingCommand = new RelayCommand(Dispose);
        }
        /// <summary>
        /// Leaves CurrentFrame and the selected picture untouched. Switching to camera mode means
        /// the next camera frame overwrites CurrentFrame.
        /// </summary>
        public void Reset()
        {
            Pictures.Clear();
            ActivePictureMode = PictureMode.ShowCamera;
        }
        /// <summary>
        /// Calls Reset first, so the given pictures replace the current list instead of being
        /// appended. A draft with two pictures yields exactly two entries.
        /// </summary>
        public void Load(IEnumerable<PictureModel> pictures)
        {
            Reset();
            foreach (var picture in pictures)
            {
                Pictures.Add(picture);
            }
        }

        /// <summary>
        /// The handler is added on every load. A load without the matching unload in between would
        /// attach it twice, and each frame would then be processed twice.
        /// </summary>
        private void Initialize()
        {
            //Get and set selected camera, notify otherwise
            var preferences = _preferenceService.Load();
            var selectedCamera = preferences.SelectedCamera;
            // Without a configured camera, nothing is started or subscribed, and the app is asked
            // to return to the main menu.
            if (selectedCamera == null)
            {
                ShowWarning(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);
                _crsMediatorService.Notify("GoToMainMenu");
                return;
            }

            _videoCaptureService.SetupCapture(selectedCamera);
            _videoCaptureService.NewFrameEvent += VideoSource_NewFrame;
            _videoCaptureService.StartCamera();
        }

        /// <summary>
        /// Does nothing for a null, empty or whitespace message. Otherwise it shows the dialog on
        /// the UI dispatcher thread and blocks until Invoke returns.
        /// </summary>
        private void ShowWarning(string warningTitle, string warningMessage)
        {
            var isMessageSet = !string.IsNullOrWhiteSpace(warningMessage);

            if (isMessageSet)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false, true, false);
                });
            }
        }
        /// <summary>
        /// Clearing CurrentFrame removes the last camera image, so it is not shown again when the
        /// view next loads.
        /// </summary>
        public void Dispose()
        {
            _videoCaptureService.StopCamera();
            _videoCaptureService.NewFrameEvent -= VideoSource_NewFrame;
            CurrentFrame = null;
        }

        /// <summary>
        /// Only the camera and take-picture modes have a case. In ShowPicture mode frames are
        /// dropped, so the stored picture stays in CurrentFrame.
        /// </summary>
        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            //Displays the given bitmap onto the UI
            void RenderFrame(System.Drawing.Bitmap bitmap)
            {
                // Conversion and assignment both run inside the synchronous Invoke, so the bitmap
                // is used before the event handler returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var imageFrame = _transformBitmapToImageSourceBusinessService.Execute(bitmap);
                    CurrentFrame = imageFrame;
                });
            }

            switch (ActivePictureMode)
            {
                case PictureMode.ShowCamera:
                    //Whatever the camera is capturing gets rendered
                    RenderFrame(eventArgs.Frame);
                    break;

                // One frame is captured per TakePicture command, because ShowCamera switches the
                // mode back and the frames after it are only rendered.
                case PictureMode.TakePicture:
                    //Gets the current frame and packages it into the picture list
                    using (var capturedMemoryStream = eventArgs.Frame.ToMemoryStream())
                    {
                        // The id is a new GUID string, and ShowPicture and DeletePicture look the
                        // picture up by it.
                        var newPicture =
                        new PictureModel
                        {
                            Id = System.Guid.NewGuid().ToString(),
                            Data = capturedMemoryStream.ToArray()
                        };
                        // Pictures is an observable collection, so it is changed on the dispatcher
                        // thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Pictures.Add(newPicture);
                        });
                        ShowCamera();
                        // The captured frame is rendered as well, so the preview does not skip
                        // this frame.
                        RenderFrame(eventArgs.Frame);
                    }
                    break;
            }
        }
        private void TakePicture()
        {
            ActivePictureMode = PictureMode.TakePicture;
        }
        private void DeletePicture()
        {
            // Requires a picture selected through ShowPicture, because _currentPicture is null in
            // camera mode. Single throws if no picture, or more than one, has that id.
            var pictureToDelete = Pictures.Single(p => p.Id == _currentPicture.Id);
            Pictures.Remove(pictureToDelete);
            ShowCamera();
        }
        private void ShowCamera()
        {
            _currentPicture = null;
            ActivePictureMode = PictureMode.ShowCamera;
        }
        private void ShowPicture(string id)
        {
            ActivePictureMode = PictureMode.ShowPicture;
            // Single throws if the id is absent or repeated. The stored bytes are decoded into
            // CurrentFrame, and the earlier mode switch stops the frame handler from overwriting
            // it.
            var showedPicture = Pictures.Single(p => p.Id == id);
            _currentPicture = showedPicture;
            CurrentFrame = _currentPicture.Data.ToImageSource();
        }
    }

    /// <summary>
    /// Data holds the bytes produced from the captured frame's memory stream, and Id holds its GUID
    /// string.
    /// </summary>
    public class PictureModel
    {
        public byte[] Data { get; set; }
        public string Id { get; set; }
    }
}
