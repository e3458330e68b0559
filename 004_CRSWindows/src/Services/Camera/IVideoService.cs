namespace com.fennozo.CRS.Windows.Services.Camera;

using VideoDevice = com.fennozo.CRS.Windows.Models.Camera.VideoDevice;

/// <summary>
/// Provides services with regards to video.
/// </summary>
public interface IVideoService
{
    /// <summary>
    /// The first video device connected to the system, or null if there is none.
    /// </summary>
    VideoDevice GetFirstVideoDevice();
}
