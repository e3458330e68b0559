// Stand-in for AForge.Video.DirectShow's FilterCategory (AForge.NET), written for this project.
namespace AForge.Video.DirectShow
{
    /// <summary>
    /// Categories of DirectShow filters.
    /// </summary>
    public static class FilterCategory
    {
        /// <summary>
        /// Video input devices (the DirectShow category CLSID_VideoInputDeviceCategory).
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }
}
