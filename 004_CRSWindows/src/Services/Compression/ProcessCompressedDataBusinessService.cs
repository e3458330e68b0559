/*
 * Routes archive requests to injected ZIP handlers, both of which the constructor requires. An
 * extraction request is checked for a null model and a ".zip" source name, then passed with the
 * optional progress file to the ZIP extractor. A compression request is checked for null and
 * passed to the ZIP folder compressor. The logger goes to the BusinessService base, whose ALogger
 * logs each step here.
 */
using com.fennozo.CRS.Windows.Services.Compression.Data;
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.DrasaZo.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Compression;

public class ProcessCompressedDataBusinessService : BusinessService, IProcessCompressedDataBusinessService
{
    private readonly IZipCompressedDataHandler _zipCompressedDataHandler;
    private readonly IZipUncompressedFolderHandler _zipUncompressedFolderHandler;

    public ProcessCompressedDataBusinessService(
        ILogger<ProcessCompressedDataBusinessService> logger,
        IZipCompressedDataHandler zipCompressedDataHandler,
        IZipUncompressedFolderHandler zipUncompressedFolderHandler)
        : base(logger)
    {
        _zipCompressedDataHandler = zipCompressedDataHandler ?? throw new ArgumentNullException(nameof(zipCompressedDataHandler));
        _zipUncompressedFolderHandler = zipUncompressedFolderHandler ?? throw new ArgumentNullException(nameof(zipUncompressedFolderHandler));
    }

    public async Task ExtractFileAsync(CompressedFileInfoModel compressedFileInfoModel, IFile? file = null)
    {
        ALogger.LogInformation($"{nameof(ExtractFileAsync)} :: Extract data compressed file");

        // A null model throws a plain ArgumentNullException here, while CompressFolderAsync wraps
        // the same case in a CRSException.
        if (compressedFileInfoModel == null)
        {
            throw new ArgumentNullException(nameof(compressedFileInfoModel));
        }

        // The suffix test is case-sensitive, so archive.ZIP is refused with code 37201, which has
        // no inner exception. The refusal happens before the handler runs its own checks.
        if (!compressedFileInfoModel.SourceArchiveFileName!
            .EndsWith(".zip"))
        {
            throw CRSException.Create((int)Errors.EXTRACTFILEASYNC_UNSUPPORTED_COMPRESSED_FILETYPE);
        }

        ALogger.LogInformation($"{nameof(ExtractFileAsync)} :: Compressed file is a ZIP-file");
        await _zipCompressedDataHandler.ExtractFileAsync(compressedFileInfoModel, file);
    }

    public async Task CompressFolderAsync(UncompressedFolderModel uncompressedFolderModel)
    {
        ALogger.LogTrace(
            $"Executing {nameof(ProcessCompressedDataBusinessService)}::{nameof(CompressFolderAsync)}");

        // A null model becomes code 37202 wrapping ArgumentNullException. All other checks are
        // left to the folder handler.
        if (uncompressedFolderModel == null)
            throw CRSException.Create((int)Errors.COMPRESSFOLDERASYNC_UNCOMPRESSEDFOLDERMODEL_NULL_REFERENCE,
                new ArgumentNullException(nameof(uncompressedFolderModel)));

        ALogger.LogInformation("Extract data compressed file");
        await _zipUncompressedFolderHandler.CompressFolderAsync(uncompressedFolderModel);
    }

    private enum Errors
    {
        EXTRACTFILEASYNC_UNSUPPORTED_COMPRESSED_FILETYPE = 37201,
        COMPRESSFOLDERASYNC_UNCOMPRESSEDFOLDERMODEL_NULL_REFERENCE = 37202
    }
}
