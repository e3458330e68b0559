using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.Compression;

public interface IProcessCompressedDataBusinessService
{
    /// <summary>
    /// Extracts the archive the model describes; file is optional.
    /// </summary>
    Task ExtractFileAsync(CompressedFileInfoModel compressedFileInfoModel, IFile? file = null);
}
