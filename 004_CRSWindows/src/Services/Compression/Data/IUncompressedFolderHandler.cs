using com.fennozo.CRS.Windows.Services.Compression.Models;

namespace com.fennozo.CRS.Windows.Services.Compression.Data;

public interface IUncompressedFolderHandler
{
    /// <summary>
    /// Writes the folder described by the model into a compressed archive.
    /// </summary>
    Task CompressFolderAsync(UncompressedFolderModel uncompressedFolderModel);
}
