using System.Drawing;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Services.Transformations
{
  public interface ITransformImageSourceToBitmapBusinessService : IBusinessService
  {
    /// <summary>
    /// Converts a WPF BitmapImage back into a System.Drawing Bitmap.
    /// </summary>
    Bitmap Execute(BitmapImage bitmapImage);
  }
}
