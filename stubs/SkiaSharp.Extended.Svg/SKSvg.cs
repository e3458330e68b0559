// Stand-in for SkiaSharp.Extended.Svg's SKSvg (SkiaSharp.Extended.Svg package), written for this project: it hands on
// to Svg.Skia's SKSvg.
using System.Xml;

namespace SkiaSharp.Extended.Svg
{
    /// <summary>
    /// Loads an SVG document into a picture.
    /// </summary>
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        /// <summary>
        /// The size of the loaded document's canvas.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Loads an SVG document.
        /// </summary>
        /// <param name="reader">The reader of the document.</param>
        /// <returns>The picture of the document.</returns>
        public SKPicture Load(XmlReader reader)
        {
            SKPicture picture = _svg.Load(reader);
            CanvasSize = picture?.CullRect.Size ?? SKSize.Empty;
            return picture;
        }
    }
}
