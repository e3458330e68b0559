/*
 * Packs a whole directory into a single zip archive on the file system. CompressFolderAsync checks
 * the model and its three path values and confirms the source directory exists. It then works out
 * the archive name and deletes any older file at the target path. Last, it runs the framework's
 * directory-to-zip call on a worker thread. Failures from validation or from the zip call are
 * raised as a CRSException with a code from Errors. Directory checks, path joining and deletion go
 * through the file system service passed to the base class.
 */
namespace com.fennozo.CRS.Windows.Services.Compression.Data;

using System.IO;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using Microsoft.Extensions.Logging;

/// <summary>
/// Takes the logger and file system service through UncompressedFolderHandler and overrides only
/// the compress step.
/// </summary>
public class ZipUncompressedFolderHandler : UncompressedFolderHandler, IZipUncompressedFolderHandler
{

    /// <summary>
    /// Zip handler for an uncompressed folder.
    /// </summary>
    public ZipUncompressedFolderHandler(ILogger<ZipUncompressedFolderHandler> logger, IFileSystemService fileSystemService) : base(logger, fileSystemService)
    {
    }

    /// <summary>
    /// Compress a folder to a zip-file.
    /// </summary>
    /// <param name="uncompressedFolderModel">Uncompressed folder model.</param>
    public override async Task CompressFolderAsync(UncompressedFolderModel uncompressedFolderModel)
    {
        ALogger.LogTrace("Executing ZipUncompressedFolderHandler::CompressFolderAsync");
        // Validation runs in a fixed order and stops at the first failure: null model 37101,
        // source name 37102, destination folder 37103, file name 37104, missing source directory
        // 37105.
        if (uncompressedFolderModel == null)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_UNCOMPRESSEDFOLDERMODEL_NULL_REFERENCE, new ArgumentNullException(nameof(uncompressedFolderModel)));
        }
        if (string.IsNullOrEmpty(uncompressedFolderModel.SourceFolderName))
        {
            string operationSpecifiedErrorMessage = string.Format(ExceptionStrings.INVALID_OPERATION_NOT_SPECIFIED, uncompressedFolderModel.SourceFolderName);
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_SOURCEFOLDERNAME_NULL_REFERENCE, new InvalidOperationException(operationSpecifiedErrorMessage));
        }
        if (string.IsNullOrEmpty(uncompressedFolderModel.DestinationZipFolder))
        {
            string operationSpecifiedErrorMessage = string.Format(ExceptionStrings.INVALID_OPERATION_NOT_SPECIFIED, uncompressedFolderModel.DestinationZipFolder);
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_DESTINATIONZIPFOLDER_NULL_REFERENCE, new InvalidOperationException(operationSpecifiedErrorMessage));
        }
        if (string.IsNullOrEmpty(uncompressedFolderModel.DestinationZipFileName))
        {
            string operationSpecifiedErrorMessage = string.Format(ExceptionStrings.INVALID_OPERATION_NOT_SPECIFIED, uncompressedFolderModel.DestinationZipFileName);
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_DESTINATIONZIPFILENAME_NULL_REFERENCE, new InvalidOperationException(operationSpecifiedErrorMessage));
        }
        // Only the source is checked for existence; the destination folder is not checked or
        // created here.
        if (!FileSystemService.DirectoryExists(uncompressedFolderModel.SourceFolderName))
        {
            string directoryNotFoundErrorMessage = string.Format(ExceptionStrings.DIRECTORY_NOT_FOUND, uncompressedFolderModel.SourceFolderName);
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_SOURCEFOLDER_NONEXCISTENT_NULL_REFERENCE, new DirectoryNotFoundException(directoryNotFoundErrorMessage));
        }

        ALogger.LogInformation("Extract ZIP-file");

        string DestinationZipFileName = string.Empty;
        string destinationZipComplete = string.Empty;

        DestinationZipFileName = uncompressedFolderModel.DestinationZipFileName;
        // The suffix test is case-sensitive, and the CRS_ prefix is added only with the suffix:
        // "backup" becomes "CRS_backup.zip", "backup.zip" stays as given, and "backup.ZIP" becomes
        // "CRS_backup.ZIP.zip".
        if (!DestinationZipFileName.EndsWith(".zip"))
            DestinationZipFileName = "CRS_" + uncompressedFolderModel.DestinationZipFileName + ".zip";

        destinationZipComplete = FileSystemService.CombinePaths(uncompressedFolderModel.DestinationZipFolder, DestinationZipFileName);

        // CreateFromDirectory throws an IOException when the target file already exists, so an
        // archive of the same name is deleted first and is in effect overwritten.
        if (FileSystemService.FileExists(destinationZipComplete))
        {
            FileSystemService.DeleteFile(destinationZipComplete);
        }

        try
        {
            // The synchronous zip call runs on a thread-pool thread so the caller is not blocked;
            // awaiting the task rethrows the original exception type, which lets the catches below
            // tell the failures apart.
            await Task.Run(() =>
            {
                System.IO.Compression.ZipFile.CreateFromDirectory(uncompressedFolderModel.SourceFolderName,
                    destinationZipComplete);
            });
        }
        catch (UnauthorizedAccessException uAccessException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_UNAUTHORIZED_EXCEPTION, uAccessException);
        }
        catch (ArgumentNullException argNullException)
        {
            // C# requires a derived exception to be caught before its base, so
            // ArgumentNullException precedes ArgumentException and the directory and path-length
            // exceptions precede IOException.
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_ARGUMENT_NULL_EXCEPTION, argNullException);
        }
        catch (ArgumentException argException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_ARGUMENT_EXCEPTION, argException);
        }
        catch (PathTooLongException pathTooLongException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_PATHTOOLONG_EXCEPTION, pathTooLongException);
        }
        catch (DirectoryNotFoundException dirNotFoundException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_DIRNOTFOUND_EXCEPTION, dirNotFoundException);
        }
        catch (IOException ioException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_IO_EXCEPTION, ioException);
        }
        catch (NotSupportedException notSupportedException)
        {
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_NOTSUPPORTED_EXCEPTION, notSupportedException);
        }
        catch (Exception exception)
        {
            // Any exception not matched above ends as code 37113.
            throw CRSException.Create((int) ZipUncompressedFolderHandler.Errors.COMPRESSFOLDERASYNC_GENERAL_EXCEPTION, exception);
        }

        // Reached only when the archive was written without an exception.
        ALogger.LogTrace("Executed ZipUncompressedFolderHandler::CompressFolderAsync");
    }

    /// <summary>
    /// Defines the error values for this class.
    /// Reserved range: 37101 to 37150
    /// </summary>
    // ReSharper disable once InconsistentNaming
    enum Errors
    {
        /// <summary>
        /// Thirteen codes of the reserved range are used, so 37114 is the next free one.
        /// </summary>
        COMPRESSFOLDERASYNC_UNCOMPRESSEDFOLDERMODEL_NULL_REFERENCE = 37101,
        COMPRESSFOLDERASYNC_SOURCEFOLDERNAME_NULL_REFERENCE = 37102,
        COMPRESSFOLDERASYNC_DESTINATIONZIPFOLDER_NULL_REFERENCE = 37103,
        COMPRESSFOLDERASYNC_DESTINATIONZIPFILENAME_NULL_REFERENCE = 37104,
        COMPRESSFOLDERASYNC_SOURCEFOLDER_NONEXCISTENT_NULL_REFERENCE = 37105,
        COMPRESSFOLDERASYNC_UNAUTHORIZED_EXCEPTION = 37106,
        COMPRESSFOLDERASYNC_ARGUMENT_NULL_EXCEPTION = 37107,
        COMPRESSFOLDERASYNC_ARGUMENT_EXCEPTION = 37108,
        COMPRESSFOLDERASYNC_PATHTOOLONG_EXCEPTION = 37109,
        COMPRESSFOLDERASYNC_DIRNOTFOUND_EXCEPTION = 37110,
        COMPRESSFOLDERASYNC_IO_EXCEPTION = 37111,
        COMPRESSFOLDERASYNC_NOTSUPPORTED_EXCEPTION = 37112,
        COMPRESSFOLDERASYNC_GENERAL_EXCEPTION = 37113
    }
}
