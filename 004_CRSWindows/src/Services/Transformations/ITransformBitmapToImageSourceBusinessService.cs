using System.Drawing;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Services.Transformations
{
  /// <summary>
  /// Converts a System.Drawing Bitmap to a WPF BitmapImage. TryExecute reports success through its
  /// return value.
  /// </summary>
  public interface ITransformBitmapToImageSourceBusinessService : IBusinessService
  {
    BitmapImage Execute(Bitmap bitmap);

    bool TryExecute(Bitmap bitmap, out BitmapImage bitmapImage);
  }
}
