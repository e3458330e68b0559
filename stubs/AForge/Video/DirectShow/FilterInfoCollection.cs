// Stand-in for AForge.Video.DirectShow's FilterInfoCollection (AForge.NET), written for this project:
// the one video input device it lists is a folder of image files, named by the environment variable CRS_CAMERA_FOLDER
// (default: the folder "camera" beside the program).
namespace AForge.Video.DirectShow
{
    /// <summary>
    /// The devices of a category.
    /// </summary>
    public class FilterInfoCollection
    {
        /// <summary>
        /// The environment variable that names the folder whose images the video input device plays.
        /// </summary>
        private const string CameraFolderVariable = "CRS_CAMERA_FOLDER";

        private readonly List<FilterInfo> _devices = new List<FilterInfo>();

        /// <summary>
        /// Lists the devices of a category: for <see cref="FilterCategory.VideoInputDevice"/> the image folder camera.
        /// </summary>
        /// <param name="category">The category.</param>
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                string folder = Environment.GetEnvironmentVariable(CameraFolderVariable);
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(AppContext.BaseDirectory, "camera");
                }
                _devices.Add(new FilterInfo("Image folder camera", Path.GetFullPath(folder)));
            }
        }

        /// <summary>
        /// The number of devices.
        /// </summary>
        public int Count => _devices.Count;

        /// <summary>
        /// The device at an index.
        /// </summary>
        /// <param name="index">The index.</param>
        public FilterInfo this[int index] => _devices[index];
    }
}
