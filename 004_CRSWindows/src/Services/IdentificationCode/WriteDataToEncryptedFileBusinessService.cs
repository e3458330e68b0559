namespace com.fennozo.CRS.Windows.Services.IdentificationCode
{
    using System;

    using com.fennozo.CRS.Windows.Services.FileSystem;
    using com.fennozo.CRS.Windows.Services.IdentificationCode.Models;
    using com.fennozo.StringCrypto;

    using Microsoft.Extensions.Logging;

    using Newtonsoft.Json;

    /// <summary>
    /// Writes the fingerprint to the encrypted fingerprint file (crs.bin).
    /// </summary>
    public class WriteDataToEncryptedFileBusinessService : IWriteDataToEncryptedFileBusinessService
    {
        private readonly ILogger<WriteDataToEncryptedFileBusinessService> _logger;
        private readonly IFileSystemService _fileSystemService;

        public WriteDataToEncryptedFileBusinessService(ILogger<WriteDataToEncryptedFileBusinessService> logger, IFileSystemService fileSystemService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        }

        /// <summary>
        /// Serialises the model, encrypts it and writes it to the file.
        /// </summary>
        public void Execute(FingerPrintModel fingerPrintModel, string filePath)
        {
            _logger.LogTrace($"Executing {nameof(WriteDataToEncryptedFileBusinessService)}::{nameof(Execute)}");

            // A null model serialises to the JSON literal null, which the read side turns back
            // into null.
            string json = JsonConvert.SerializeObject(fingerPrintModel);
            // Errors from encrypting or writing propagate to the caller, unlike the read side,
            // which returns null.
            _fileSystemService.WriteStringToFile(filePath, StringCryptoFunctions.Default.EncryptString(json));
        }
    }
}
