/*
 * Converts a WPF BitmapImage back into a GDI+ Bitmap by encoding its frame as BMP into a memory
 * stream and building a Bitmap from that stream.
 */
using Microsoft.Extensions.Logging;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Services.Transformations
{
  public class TransformImageSourceToBitmapBusinessService : BusinessService, ITransformImageSourceToBitmapBusinessService
  {
    public TransformImageSourceToBitmapBusinessService(ILogger<TransformImageSourceToBitmapBusinessService> logger) : base(logger)
    {
    }

    public Bitmap Execute(BitmapImage bitmapImage)
    {
      using (var outStream = new MemoryStream())
      {
        BitmapEncoder enc = new BmpBitmapEncoder();
        enc.Frames.Add(BitmapFrame.Create(bitmapImage));
        enc.Save(outStream);
        var bitmap = new System.Drawing.Bitmap(outStream);

        // A copy is returned because a GDI+ Bitmap built from a stream depends on that stream,
        // which is disposed when the using block ends.
        return new Bitmap(bitmap);
      }
    }
  }
}
