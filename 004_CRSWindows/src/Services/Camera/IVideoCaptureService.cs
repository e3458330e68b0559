namespace com.fennozo.CRS.Windows.Services.Camera;

using AForge.Video;
using VideoDevice = com.fennozo.CRS.Windows.Models.Camera.VideoDevice;

/// <summary>
/// Captures the frames of a video device.
/// </summary>
public interface IVideoCaptureService
{
    /// <summary>
    /// Raised for each frame the video device delivers.
    /// </summary>
    event NewFrameEventHandler? NewFrameEvent;

    /// <summary>
    /// Prepares the capture from <paramref name="videoDevice"/>.
    /// </summary>
    void SetupCapture(VideoDevice videoDevice);

    /// <summary>
    /// Starts the capture.
    /// </summary>
    void StartCamera();

    /// <summary>
    /// Stops the capture.
    /// </summary>
    void StopCamera();
}
