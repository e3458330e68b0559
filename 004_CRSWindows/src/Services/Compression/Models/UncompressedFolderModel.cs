/*
 * Source folder plus target ZIP folder and file name for a compression request.
 */
namespace com.fennozo.CRS.Windows.Services.Compression.Models;

public class UncompressedFolderModel
{
    public string? SourceFolderName { get; set; }

    public string? DestinationZipFolder { get; set; }

    public string? DestinationZipFileName { get; set; }
}
