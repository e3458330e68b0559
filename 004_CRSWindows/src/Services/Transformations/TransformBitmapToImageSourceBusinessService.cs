/*
 * Converts a GDI+ Bitmap into a WPF BitmapImage. It saves the bitmap as BMP into a memory stream
 * and decodes the image from that stream. Execute lets any exception propagate. TryExecute catches
 * only ExternalException, logs it, and returns false with a null image; other exceptions still
 * propagate.
 */
using Microsoft.Extensions.Logging;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Services.Transformations
{
  public class TransformBitmapToImageSourceBusinessService : BusinessService, ITransformBitmapToImageSourceBusinessService
  {
    public TransformBitmapToImageSourceBusinessService(ILogger<TransformBitmapToImageSourceBusinessService> logger) : base(logger)
    {
    }

    public BitmapImage Execute(Bitmap bitmap)
    {
      using (var memory = new MemoryStream())
      {
        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
        // Save leaves the stream positioned at the end of the written data, so it must be rewound
        // or the decoder would have nothing to read.
        memory.Position = 0;
        var bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = memory;
        // OnLoad makes EndInit read the whole stream at once, so the returned image stays usable
        // after the using block disposes the stream.
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();

        return bitmapImage;
      }
    }

    public bool TryExecute(Bitmap bitmap, out BitmapImage bitmapImage)
    {
      try
      {
        using (var memory = new MemoryStream())
        {
          bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
          memory.Position = 0;
          var bitmapImagen = new BitmapImage();
          bitmapImagen.BeginInit();
          bitmapImagen.StreamSource = memory;
          bitmapImagen.CacheOption = BitmapCacheOption.OnLoad;
          bitmapImagen.EndInit();

          bitmapImage = bitmapImagen;
          return true;
        }
      }
      catch (ExternalException e)
      {
        ALogger.LogError(e, "Failed to transform image.");
        bitmapImage = null;
        return false;
      }
    }
  }
}
