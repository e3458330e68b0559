// Stand-in for SkiaSharp.Views' SKPaintSurfaceEventArgs (SkiaSharp.Views.WPF package), written for this project.
namespace SkiaSharp.Views.WPF
{
    /// <summary>
    /// Arguments of <see cref="SKElement.PaintSurface"/>: the surface to draw on and its size.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        internal SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>
        /// The surface to draw on.
        /// </summary>
        public SKSurface Surface { get; }

        /// <summary>
        /// The size and pixel format of the surface.
        /// </summary>
        public SKImageInfo Info { get; }
    }
}
