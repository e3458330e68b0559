/*
 * Extraction request: a blank EntryName selects all entries, and overwriting is on by default.
 */
namespace com.fennozo.CRS.Windows.Services.Compression.Models;

public class CompressedFileInfoModel
{
    public string? SourceArchiveFileName { get; set; }

    public string? DestinationDirectoryName { get; set; }

    public bool OverwriteExistingFiles { get; set; } = true;

    public string EntryName { get; set; } = string.Empty;
}
