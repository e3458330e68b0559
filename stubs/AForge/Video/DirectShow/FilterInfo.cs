// Stand-in for AForge.Video.DirectShow's FilterInfo (AForge.NET), written for this project.
namespace AForge.Video.DirectShow
{
    /// <summary>
    /// A device: its name and moniker string.
    /// </summary>
    public class FilterInfo
    {
        /// <summary>
        /// Creates the information of a device.
        /// </summary>
        /// <param name="name">The device's name.</param>
        /// <param name="monikerString">The device's moniker string.</param>
        internal FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        /// <summary>
        /// The device's name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The device's moniker string, which <see cref="VideoCaptureDevice"/> opens.
        /// </summary>
        public string MonikerString { get; }
    }
}
