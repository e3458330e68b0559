/*
 * Base class for folder compressors. The constructor rejects a null logger or file-system service
 * with ArgumentNullException and keeps both in settable properties. Subclasses use these
 * properties when they implement CompressFolderAsync for an UncompressedFolderModel.
 */
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Compression.Data;

public abstract class UncompressedFolderHandler : IUncompressedFolderHandler
{
    public ILogger ALogger { get; set; }
    public IFileSystemService FileSystemService { get; set; }
    
    public UncompressedFolderHandler(ILogger<UncompressedFolderHandler> logger, IFileSystemService fileSystemService)
    {
        this.ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
    }

    public abstract Task CompressFolderAsync(UncompressedFolderModel uncompressedFolderModel);
}
