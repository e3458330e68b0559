namespace com.fennozo.CRS.Windows.Services.Compression.Data;

/// <summary>
/// Marker for the zip format of ICompressedDataHandler; it adds no members.
/// </summary>
public interface IZipCompressedDataHandler : ICompressedDataHandler
{
}
