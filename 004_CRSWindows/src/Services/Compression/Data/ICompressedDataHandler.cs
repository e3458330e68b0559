using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.Compression.Data;

public interface ICompressedDataHandler
{
    /// <summary>
    /// The file argument is optional and defaults to null.
    /// </summary>
    Task ExtractFileAsync(CompressedFileInfoModel compressedFileInfoModel, IFile? file = null);
}
