// Stand-in for AForge.Video's NewFrameEventArgs (AForge.NET), written for this project.
using System.Drawing;

namespace AForge.Video
{
    /// <summary>
    /// Arguments of a new frame of a video source.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a frame.
        /// </summary>
        /// <param name="frame">The frame.</param>
        internal NewFrameEventArgs(Bitmap frame)
        {
            // Internal here; AForge's constructor is public.
            Frame = frame;
        }

        /// <summary>
        /// The frame; the video source disposes it once the handlers have returned, so keep a clone.
        /// </summary>
        public Bitmap Frame { get; }
    }
}
