// Stand-in for AForge.Video's NewFrameEventHandler (AForge.NET), written for this project.
namespace AForge.Video
{
    /// <summary>
    /// Handles a new frame of a video source.
    /// </summary>
    /// <param name="sender">The video source.</param>
    /// <param name="eventArgs">The frame.</param>
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}
