namespace com.fennozo.CRS.Windows.Services.Camera;

using com.fennozo.CRS.Windows.Models.Exceptions;
using Microsoft.Extensions.Logging;
using AForge.Video;
using AForge.Video.DirectShow;
using VideoDevice = com.fennozo.CRS.Windows.Models.Camera.VideoDevice;
using System.Linq;
using global::CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;

/// <summary>
/// Service for capturing video through a camera.
/// </summary>
public class VideoCaptureService : IVideoCaptureService
{
    private readonly ILogger<VideoCaptureService> _logger;
    private readonly INotificationDialogService _notificationDialogService;

    private VideoCaptureDevice _videoSource;

    /// <summary>
    /// Video capture service.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="notificationDialogService">Notification dialog service.</param>
    public VideoCaptureService(ILogger<VideoCaptureService> logger, INotificationDialogService notificationDialogService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
    }

    /// <summary>
    /// Returns <c>true</c> if a video source is configured, or <c>false</c> otherwise.
    /// </summary>
    public bool IsSourceInitialised => _videoSource != null;

    /// <summary>
    /// Returns <c>true</c> if a video capture is in progress on a video source,
    /// or <c>false</c> otherwise.
    /// </summary>
    public bool VideoCaptureInProgress
    {
        get
        {
            if (_videoSource == null)
            {
                return false;
            }
            return _videoSource.IsRunning;
        }
    }

    /// <summary>
    /// Configures the video capture based on the given video device.
    /// </summary>
    /// <remarks>All exceptions thrown by this method are wrapped in a <see cref="CRSException"/></remarks>
    /// <param name="videoDevice">The video device object definition descriping the video device to use.</param>
    /// <exception cref="ArgumentNullException">If <paramref name="videoDevice"/> is <c>NULL</c>.</exception>
    public void SetupCapture(VideoDevice videoDevice)
    {
        if (videoDevice == null)
        {
            throw CRSException.Create((int) VideoCaptureService.Errors.SETUPCAPTURE_VIDEODEVICE_NULL_ARGUMENT, new ArgumentNullException(nameof(videoDevice)));
        }

        // Detach the handler from the previous source before replacing it, so that source can no
        // longer forward frames into NewFrameEvent.
        if (registeredNewFrameNotification && _videoSource != null)
        {
            _videoSource.NewFrame -= OnFrameChange;
        }
        // Cleared even when nothing was detached, so the next StartCamera attaches the handler to
        // the new source.
        registeredNewFrameNotification = false;
        _videoSource = new VideoCaptureDevice(videoDevice.MonikerString);
        // With no capabilities, the dialog is shown and the new source stays set without a chosen
        // resolution.
        if (!_videoSource.VideoCapabilities.Any())
        {
            _notificationDialogService.ShowDialog(Resource.CRS_CAMELCASE, Resource.NO_CAMERA_AVAILABLE);
            return;
        }
        // Only formats up to 1080 high, 16 to 24 bits per pixel and at least 5 fps qualify. They
        // are ranked by height, then bit depth, then frame rate. For example, 1080 at 24bpp and
        // 15fps beats 720 at 24bpp and 60fps.
        VideoCapabilities resolution = (from x in _videoSource.VideoCapabilities where x.FrameSize.Height <= 1080 && x.BitCount >= 16 && x.BitCount <= 24 && x.AverageFrameRate >= 5 orderby x.FrameSize.Height descending, x.BitCount descending, x.AverageFrameRate descending select x).FirstOrDefault();
        // The fallback takes the tallest format whatever its depth or rate. It cannot be null,
        // because the list is known to be non-empty here.
        if (resolution == null)
        {
            // There's no good resolution ... take the best we can get
            resolution = (from x in _videoSource.VideoCapabilities orderby x.FrameSize.Height descending select x).FirstOrDefault();
        }
        _videoSource.VideoResolution = resolution;

        _logger.LogInformation($"Webcam video format selected: {_videoSource.VideoResolution.FrameSize.Width}x{_videoSource.VideoResolution.FrameSize.Height} {_videoSource.VideoResolution.BitCount}bpp {_videoSource.VideoResolution.AverageFrameRate}fps");
    }

    /// <summary>
    /// Starts on camera.
    /// </summary>
    public void StartCamera()
    {
        _logger.LogTrace("Executing StartCamera");

        _logger.LogInformation("Try to display the cameracontrol");

        // The handler is attached before Start, so no frame is raised before it is listening.
        RegisterForNewFrameNotification();

        _videoSource?.Start();
        _logger.LogInformation("Camera On");

        _logger.LogTrace("Finished executing StartCamera");
    }

    /// <summary>
    /// Stops camera.
    /// </summary>
    public void StopCamera()
    {
        _logger.LogTrace("Executing StopCamera");

        _logger.LogInformation("Try to stop the display of the cameracontrol");

        // Detach before signalling the stop, so no frame reaches NewFrameEvent once stopping has
        // begun.
        if (registeredNewFrameNotification && _videoSource != null)
        {
            _videoSource.NewFrame -= OnFrameChange;
            registeredNewFrameNotification = false;
        }
        _videoSource?.SignalToStop();
        _logger.LogInformation("Camera Off");

        _logger.LogTrace("Finished executing StopCamera");
    }

    public event NewFrameEventHandler? NewFrameEvent;

    /// <summary>
    /// Event handler for on frame change, catches all exceptions that may occur in the executing of the camera
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">New frame event arguments.</param>
    private void OnFrameChange(object sender, NewFrameEventArgs e)
    {
        try
        {
            // A TaskCanceledException from a subscriber is swallowed. Any other exception is
            // wrapped as 51102 and rethrown to the video source that raised the frame.
            NewFrameEvent?.Invoke(sender, e);
        }
        catch (TaskCanceledException)
        {
            // Task cancellation handled by task itself, this exception is thrown
            // when the task is cancelled using a cancellation token.
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int) VideoCaptureService.Errors.ONFRAMECHANGE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Register for new frame notification.
    /// </summary>
    public void RegisterForNewFrameNotification()
    {
        _logger.LogInformation("RegisterForNewFrameNotification called");

        // Register to receive notification on a video frame change
        // REMARK: When cancellation time, remove the event handler so we won't catch exceptions anymore, because we know we can't
        // do better than swallowing them since AForge is buggy
        try
        {
            // The flag prevents a second subscription, which would deliver every frame twice.
            if (!registeredNewFrameNotification)
            {
                _videoSource.NewFrame += OnFrameChange;
                registeredNewFrameNotification = true;
            }
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int) VideoCaptureService.Errors.REGISTERFORNEWFRAMENOTIFICATION_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Defines the errors for this class.
    /// Reserved range: 51101 to 51200.
    /// </summary>
    /// <remarks>Reserved range: 51101 to 51200</remarks>
    // ReSharper disable once InconsistentNaming
    enum Errors
    {
        /// <summary>
        /// Codes must stay within 51101 to 51200. They are passed to CRSException.Create as ints.
        /// </summary>
        SETUPCAPTURE_VIDEODEVICE_NULL_ARGUMENT = 51101,
        ONFRAMECHANGE_GENERAL_EXCEPTION = 51102,
        REGISTERFORNEWFRAMENOTIFICATION_GENERAL_EXCEPTION = 51103
    }

    /// <summary>
    /// True only while OnFrameChange is attached to the current _videoSource.
    /// </summary>
    private bool registeredNewFrameNotification = false;
}
