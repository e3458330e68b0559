/*
 * Checks a ZIP extraction request, then extracts either every entry or one named entry into a
 * destination folder on a thread-pool task. The argument and existence checks run through the
 * inherited FileSystemService before the archive is opened. Every entry's target path is resolved
 * against the normalised destination and refused if it lands outside it. Failures become
 * CRSExceptions with codes from the private Errors enum, chosen by exception type; a CRSException
 * raised inside passes through unchanged.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.DrasaZo.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Compression.Data;

public class ZipCompressedDataHandler : CompressedDataHandler, IZipCompressedDataHandler
{
    public ZipCompressedDataHandler(ILogger<ZipCompressedDataHandler> logger, IFileSystemService fileSystemService)
        : base(logger, fileSystemService)
    {
    }

    /// <summary>
    /// The checks run in a fixed order, so the first failure decides the code: null model (37013),
    /// blank source (37014), blank destination (37015), missing archive (37016), then missing
    /// folder (37017). A blank EntryName extracts every entry and reports progress through file;
    /// otherwise only the matching entry is extracted and file is ignored.
    /// </summary>
    public override async Task ExtractFileAsync(CompressedFileInfoModel compressedFileInfoModel, IFile? file = null)
    {
        if (compressedFileInfoModel == null)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_ARGUMENTNULL_EXCEPTION,
                new ArgumentNullException(nameof(compressedFileInfoModel)));
        }

        if (string.IsNullOrEmpty(compressedFileInfoModel.SourceArchiveFileName))
        {
            var message = string.Format(ExceptionStrings.INVALID_OPERATION_NOT_SPECIFIED,
                compressedFileInfoModel.SourceArchiveFileName);
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_INVALID_SOURCE_ARCHIVE_EXCEPTION,
                new InvalidOperationException(message));
        }

        if (string.IsNullOrEmpty(compressedFileInfoModel.DestinationDirectoryName))
        {
            var message = string.Format(ExceptionStrings.INVALID_OPERATION_NOT_SPECIFIED,
                compressedFileInfoModel.DestinationDirectoryName);
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_INVALID_DEST_FOLDER_EXCEPTION,
                new InvalidOperationException(message));
        }

        if (!FileSystemService.FileExists(compressedFileInfoModel.SourceArchiveFileName))
        {
            var message = string.Format(ExceptionStrings.FILE_NOT_FOUND,
                compressedFileInfoModel.SourceArchiveFileName);
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_SOURCE_ARCHIVE_NOT_FOUND_EXCEPTION,
                new FileNotFoundException(message));
        }

        if (!FileSystemService.DirectoryExists(compressedFileInfoModel.DestinationDirectoryName!))
        {
            var message = string.Format(ExceptionStrings.DIRECTORY_NOT_FOUND,
                compressedFileInfoModel.DestinationDirectoryName);
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_DEST_FOLDER_NOT_FOUND_EXCEPTION,
                new DirectoryNotFoundException(message));
        }

        ALogger.LogInformation($"{nameof(ExtractFileAsync)} :: Extract ZIP-file " +
            compressedFileInfoModel.SourceArchiveFileName);

        var extractPath = compressedFileInfoModel.DestinationDirectoryName;
        ALogger.LogInformation($"{nameof(ExtractFileAsync)} :: extractPath is set to " + extractPath);

        // The later StartsWith checks need a full path that ends in a separator. Without the
        // separator, a destination of C:\out would also accept C:\outside\a.txt.
        extractPath = FileSystemService.GetFullPath(extractPath!);
        if (!extractPath.EndsWith(FileSystemService.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            extractPath += FileSystemService.DirectorySeparatorChar;

        try
        {
            // The synchronous ZipFile work runs off the caller's thread. Its exceptions surface at
            // this await and are sorted by the catch clauses below. The archive is disposed when
            // the lambda ends.
            await Task.Run(() =>
            {
                using var archive = ZipFile.OpenRead(compressedFileInfoModel.SourceArchiveFileName);
                if (string.IsNullOrWhiteSpace(compressedFileInfoModel.EntryName))
                {
                    ALogger.LogInformation(
                        $"{nameof(ExtractFileAsync)} :: No EntryName found. Its a collection of zip files");
                    
                    ALogger.LogInformation(
                        $"{nameof(ExtractFileAsync)} :: start extracting all the zip files in the collection");
                    
                    // Folder entries count toward total as well as files. For example, one folder
                    // plus three files reports 0.25, 0.5, 0.75 and then 1.0. An archive with no
                    // entries skips the loop, so nothing is divided.
                    var total = archive.Entries.Count;
                    int progress = 0;
                    
                    IProgress<double>? retVal = null;

                    // The Progress<double> is created on a thread-pool thread with no
                    // synchronization context, so the FileProgress setter runs asynchronously on
                    // pool threads, not on the caller's thread.
                    if (file != null)
                        retVal = new Progress<double>(p => file.FileProgress = p);
                    
                    foreach (var entry in archive.Entries)
                    {
                        var destinationPath = FileSystemService.GetFullPath(
                            FileSystemService.CombinePaths(extractPath, entry.FullName));
                        // Stops entries that climb out with '..': for destination C:\out\, the
                        // entry ../x.txt resolves to C:\x.txt and fails here. This throw sits
                        // outside the logging try, so it is not logged; it ends as code 37007.
                        if (!destinationPath.StartsWith(extractPath, StringComparison.Ordinal))
                            throw new IOException(
                                $"{nameof(ExtractFileAsync)} :: Entry {entry.FullName} lies outside {extractPath}");
                        try
                        {
                            // An empty Name marks a folder entry, whose FullName ends in a slash,
                            // so only the directory is created.
                            if (string.IsNullOrEmpty(entry.Name))
                            {
                                Directory.CreateDirectory(destinationPath);
                            }
                            else
                            {
                                // Parent folders are created first because ExtractToFile does not
                                // create them.
                                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);
                                // With OverwriteExistingFiles false, an existing file makes
                                // ExtractToFile throw IOException. That stops the whole run with
                                // code 37007, and entries already written stay on disk.
                                entry.ExtractToFile(destinationPath, compressedFileInfoModel.OverwriteExistingFiles);
                            }
                            if (retVal != null)
                            {
                                progress++;
                                retVal.Report(progress / (double)total); // Report progress for each successfully extracted entry
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rethrowing the original exception keeps its type, so the type-based
                            // mapping below still applies.
                            ALogger.LogError(ex,
                                $"{nameof(ExtractFileAsync)} :: {ex.Message} ERROR Extracting {entry.FullName} to {destinationPath}");
                            throw;
                        }
                    }
                }
                else
                {
                    // FullName is matched without regard to case. If two entries match,
                    // SingleOrDefault throws InvalidOperationException; no specific clause catches
                    // it, so it becomes code 37012.
                    ALogger.LogInformation($"{nameof(ExtractFileAsync)} :: EntryName found: " +
                        compressedFileInfoModel.EntryName);
                    // Here we extract only one entry to destination path
                    var entry = archive.Entries.Where(e =>
                            e.FullName.Equals(compressedFileInfoModel.EntryName, StringComparison.OrdinalIgnoreCase))
                        .SingleOrDefault();
                    // A missing entry becomes code 37018, which the CRSException clause below
                    // rethrows as is.
                    if (entry == null)
                    {
                        throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_ENTRY_NULL_EXCEPTION,
                            new NullReferenceException(nameof(entry.FullName)));
                    }

                    var destinationPath = FileSystemService.GetFullPath(
                        FileSystemService.CombinePaths(extractPath, entry.FullName));
                    if (!destinationPath.StartsWith(extractPath, StringComparison.Ordinal))
                        throw new IOException(
                            $"{nameof(ExtractFileAsync)} :: Entry {entry.FullName} lies outside {extractPath}");
                    try
                    {
                        // This branch creates no parent folders and reports no progress, so the
                        // entry's folders must already exist under the destination.
                        entry.ExtractToFile(destinationPath, compressedFileInfoModel.OverwriteExistingFiles);
                    }
                    catch (Exception ex)
                    {
                        ALogger.LogError(ex,
                            $"{nameof(ExtractFileAsync)} :: {ex.Message} ERROR Extracting {entry.FullName} to {destinationPath}");
                        throw;
                    }
                }
            });
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_UNAUTHORIZED_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_PATHTOOLONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_DIRNOTFOUND_EXCEPTION, ex);
        }
        catch (FileNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_FILENOTFOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            // This clause gets the IOExceptions not matched above, including the
            // outside-destination refusal and existing-file conflicts. The more specific IO types
            // must come first because they derive from IOException.
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_IO_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_NOTSUPPORTED_EXCEPTION, ex);
        }
        catch (InvalidDataException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_INVALIDDATA_EXCEPTION, ex);
        }
        catch (System.Security.SecurityException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_SECURITY_EXCEPTION, ex);
        }
        catch (ObjectDisposedException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_OBJECTDISPOSED_EXCEPTION, ex);
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Codes passed as ints to CRSException.Create, each tied to one check or one caught exception
    /// type in ExtractFileAsync.
    /// </summary>
    private enum Errors
    {
        EXTRACTFILEASYNC_UNAUTHORIZED_EXCEPTION = 37001,
        EXTRACTFILEASYNC_ARGUMENT_EXCEPTION = 37002,
        EXTRACTFILEASYNC_PATHTOOLONG_EXCEPTION = 37003,
        EXTRACTFILEASYNC_DIRNOTFOUND_EXCEPTION = 37004,
        EXTRACTFILEASYNC_FILENOTFOUND_EXCEPTION = 37005,
        EXTRACTFILEASYNC_IO_EXCEPTION = 37007,
        EXTRACTFILEASYNC_NOTSUPPORTED_EXCEPTION = 37008,
        EXTRACTFILEASYNC_INVALIDDATA_EXCEPTION = 37009,
        EXTRACTFILEASYNC_SECURITY_EXCEPTION = 37010,
        EXTRACTFILEASYNC_OBJECTDISPOSED_EXCEPTION = 37011,
        EXTRACTFILEASYNC_GENERAL_EXCEPTION = 37012,
        EXTRACTFILEASYNC_ARGUMENTNULL_EXCEPTION = 37013,
        EXTRACTFILEASYNC_INVALID_SOURCE_ARCHIVE_EXCEPTION = 37014,
        EXTRACTFILEASYNC_INVALID_DEST_FOLDER_EXCEPTION = 37015,
        EXTRACTFILEASYNC_SOURCE_ARCHIVE_NOT_FOUND_EXCEPTION = 37016,
        EXTRACTFILEASYNC_DEST_FOLDER_NOT_FOUND_EXCEPTION = 37017,
        EXTRACTFILEASYNC_ENTRY_NULL_EXCEPTION = 37018
    }
}
