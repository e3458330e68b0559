namespace com.fennozo.CRS.Windows.Services.Camera;

using VideoDevice = com.fennozo.CRS.Windows.Models.Camera.VideoDevice;
using AForge.Video.DirectShow;

/// <summary>
/// Provides services with regards to video.
/// </summary>
public class VideoService : IVideoService
{
    private FilterInfoCollection _devices;

    /// <summary>
    /// Video service.
    /// </summary>
    public VideoService()
    {
        // Devices are enumerated only once, here. Devices plugged in later are not seen by this
        // instance.
        GetVideoDevices();
    }

    /// <summary>
    /// Get all the connected devices.
    /// If no device is connected, an empty list is returned.
    /// </summary>
    /// <returns>List of video devices connected to the system.</returns>
    public IEnumerable<VideoDevice> GetAvailableVideoDevices()
    {
        List<VideoDevice> videoDevices = new List<VideoDevice>();

        // Guards against a null or empty collection, so the result is an empty list rather than an
        // exception.
        if (VideoDevicesAvailable)
        {
            for (int i = 0; i < _devices.Count; i++)
            {
                videoDevices.Add(new VideoDevice(_devices[i].Name, _devices[i].MonikerString));
            }
        }
        return videoDevices;
    }

    public VideoDevice GetFirstVideoDevice()
    {
        if (VideoDevicesAvailable)
        {
            // Returns index 0, in enumeration order. Callers must handle null when no device is
            // connected.
            return new VideoDevice(_devices[0].Name, _devices[0].MonikerString);
        }
        return null;
    }

    /// <summary>
    /// True if there is one or more video device connected to the system.
    /// </summary>
    public bool VideoDevicesAvailable => _devices != null && _devices.Count > 0;

    private FilterInfoCollection GetVideoDevices()
    {
        _devices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

        return _devices;
    }
}
