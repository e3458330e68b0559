namespace com.fennozo.CRS.Windows.Services.Compression.Data;

/// <summary>
/// Zip handler for an uncompressed folder.
/// </summary>
public interface IZipUncompressedFolderHandler : IUncompressedFolderHandler
{
}
