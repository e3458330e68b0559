// Stand-in for AForge.Video.DirectShow's VideoCaptureDevice (AForge.NET), written for this project:
// the device's moniker string is a folder, and the device plays the folder's image files (png, jpg, bmp, in name order,
// over and over) as its frames.
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// A video capture device that plays the image files of a folder.
    /// </summary>
    public class VideoCaptureDevice
    {
        private const int FrameRate = 10;

        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };

        private readonly string _folder;
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private VideoCapabilities[] _videoCapabilities;
        private Thread _thread;

        /// <summary>
        /// Opens the device of a moniker string: a folder of images.
        /// </summary>
        /// <param name="deviceMoniker">The device's moniker string.</param>
        public VideoCaptureDevice(string deviceMoniker)
        {
            _folder = deviceMoniker;
        }

        /// <summary>
        /// Raised for each frame, on the device's own thread.
        /// </summary>
        public event NewFrameEventHandler NewFrame;

        /// <summary>
        /// The video formats of the device: one, the size of the folder's first image, or none if the folder holds no image.
        /// </summary>
        public VideoCapabilities[] VideoCapabilities
        {
            get
            {
                if (_videoCapabilities == null)
                {
                    string first = GetImageFiles().FirstOrDefault();
                    if (first == null)
                    {
                        _videoCapabilities = Array.Empty<VideoCapabilities>();
                    }
                    else
                    {
                        using (var stream = File.OpenRead(first))
                        using (var image = Image.FromStream(stream, false, false))
                        {
                            _videoCapabilities = new[] { new VideoCapabilities(image.Size, 24, FrameRate) };
                        }
                    }
                }
                return _videoCapabilities;
            }
        }

        /// <summary>
        /// The video format to deliver.
        /// </summary>
        public VideoCapabilities VideoResolution { get; set; }

        /// <summary>
        /// <c>true</c> while the device delivers frames.
        /// </summary>
        public bool IsRunning => _thread != null && _thread.IsAlive;

        /// <summary>
        /// Starts delivering frames.
        /// </summary>
        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            _stopEvent.Reset();
            _thread = new Thread(Play) { IsBackground = true, Name = "Image folder camera" };
            _thread.Start();
        }

        /// <summary>
        /// Tells the device to stop delivering frames, without waiting for it.
        /// </summary>
        public void SignalToStop()
        {
            _stopEvent.Set();
        }

        private void Play()
        {
            string[] files = GetImageFiles().ToArray();
            int index = 0;
            while (files.Length > 0 && !_stopEvent.WaitOne(1000 / (VideoResolution?.AverageFrameRate ?? FrameRate)))
            {
                Bitmap frame;
                using (var stream = File.OpenRead(files[index]))
                using (var image = Image.FromStream(stream))
                {
                    frame = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
                    using (var graphics = Graphics.FromImage(frame))
                    {
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                }
                NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                frame.Dispose();
                index = (index + 1) % files.Length;
            }
        }

        private IEnumerable<string> GetImageFiles()
        {
            if (!Directory.Exists(_folder))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.EnumerateFiles(_folder)
                .Where(file => ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase);
        }
    }
}
