using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Extension {
    
    public static class MemoryStreamExtensions {

        /// <summary>
        /// Converts a bitmap to MemoryStream.
        /// </summary>
        /// <param name="bitmap">The bitmap object to be converted.</param>
        /// <returns>Converted <see cref="MemoryStream"/></returns>
        public static MemoryStream ToMemoryStream( this Bitmap bitmap ) {

            MemoryStream memoryStream = new();

            bitmap.Save( memoryStream, ImageFormat.Jpeg );
            // Save leaves the position at the end; rewind so readers start at the first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }

        /// <summary>
        /// Null input returns null instead of an empty image.
        /// </summary>
        public static ImageSource? ToImageSource(this byte[]? bytes) {
            if (bytes is null) return null;

            // Load the image source
            BitmapImage bitmap = new(); 
            using( var stream = new MemoryStream( bytes ) ) {
                bitmap.BeginInit();
                bitmap.StreamSource = stream; // Set stream as the source
                // OnLoad decodes everything during EndInit, which is what allows the stream to be
                // disposed when the using block ends.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
            }
            
            return bitmap;
        }

    }
}
