/*
 * Base class for archive extractors. The constructor rejects a null logger or file-system service
 * with ArgumentNullException and keeps both in settable properties for subclasses. Each subclass
 * supplies ExtractFileAsync; the ZIP subclass uses the optional IFile to report progress.
 */
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using Microsoft.Extensions.Logging;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.Compression.Data;

public abstract class CompressedDataHandler : ICompressedDataHandler
{
    public ILogger ALogger { get; set; }
    public IFileSystemService FileSystemService { get; set; }
    
    public CompressedDataHandler(ILogger<CompressedDataHandler> logger, IFileSystemService fileSystemService)
    {
        this.ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
    }

    public abstract Task ExtractFileAsync(CompressedFileInfoModel compressedFileInfoModel, IFile? file = null);
}
