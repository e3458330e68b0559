// Stand-in for AForge.Video.DirectShow's VideoCapabilities (AForge.NET), written for this project.
using System.Drawing;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// A video format a device can deliver.
    /// </summary>
    public class VideoCapabilities
    {
        /// <summary>
        /// Creates a video format.
        /// </summary>
        /// <param name="frameSize">The frame size.</param>
        /// <param name="bitCount">The bits per pixel.</param>
        /// <param name="averageFrameRate">The frames per second.</param>
        internal VideoCapabilities(Size frameSize, int bitCount, int averageFrameRate)
        {
            FrameSize = frameSize;
            BitCount = bitCount;
            AverageFrameRate = averageFrameRate;
        }

        /// <summary>
        /// The frame size.
        /// </summary>
        public Size FrameSize { get; }

        /// <summary>
        /// The bits per pixel.
        /// </summary>
        public int BitCount { get; }

        /// <summary>
        /// The frames per second.
        /// </summary>
        public int AverageFrameRate { get; }
    }
}
