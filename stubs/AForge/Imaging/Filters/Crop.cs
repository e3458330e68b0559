// Stand-in for AForge.Imaging.Filters' Crop filter (AForge.NET), written for this project.
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Crops a rectangle out of an image.
    /// </summary>
    public class Crop
    {
        private readonly Rectangle _rectangle;

        /// <summary>
        /// Creates the filter for a rectangle.
        /// </summary>
        /// <param name="rect">The rectangle to keep.</param>
        public Crop(Rectangle rect)
        {
            _rectangle = rect;
        }

        /// <summary>
        /// Returns a new image of the rectangle's size holding the part of the image under the rectangle.
        /// </summary>
        /// <param name="image">The source image.</param>
        /// <returns>The cropped image.</returns>
        public Bitmap Apply(Bitmap image)
        {
            var result = new Bitmap(_rectangle.Width, _rectangle.Height, image.PixelFormat);
            Rectangle source = Rectangle.Intersect(_rectangle, new Rectangle(0, 0, image.Width, image.Height));
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, new Rectangle(source.X - _rectangle.X, source.Y - _rectangle.Y, source.Width, source.Height), source, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
