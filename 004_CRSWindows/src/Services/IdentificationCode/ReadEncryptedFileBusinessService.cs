namespace com.fennozo.CRS.Windows.Services.IdentificationCode
{
    using System;

    using com.fennozo.CRS.Windows.Services.FileSystem;
    using com.fennozo.CRS.Windows.Services.IdentificationCode.Models;
    using com.fennozo.StringCrypto;

    using Microsoft.Extensions.Logging;

    using Newtonsoft.Json;

    /// <summary>
    /// Reads the encrypted fingerprint file (crs.bin) written by <see cref="WriteDataToEncryptedFileBusinessService"/>.
    /// </summary>
    public class ReadEncryptedFileBusinessService : IReadEncryptedFileBusinessService
    {
        private readonly ILogger<ReadEncryptedFileBusinessService> _logger;
        private readonly IFileSystemService _fileSystemService;

        public ReadEncryptedFileBusinessService(ILogger<ReadEncryptedFileBusinessService> logger, IFileSystemService fileSystemService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        }

        /// <summary>
        /// Decrypts the file and returns its content, or null when it cannot be read or decrypted.
        /// </summary>
        public FingerPrintModel Execute(string filePath)
        {
            _logger.LogTrace($"Executing {nameof(ReadEncryptedFileBusinessService)}::{nameof(Execute)}");

            try
            {
                // A missing file, a failed decryption and bad JSON all end in the catch below as
                // null. Callers cannot tell a missing file from a corrupt one.
                string encrypted = _fileSystemService.ReadStringFromFile(filePath);
                string json = StringCryptoFunctions.Default.DecryptString(encrypted);
                // A blank decrypted string also gives null rather than an empty model.
                return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<FingerPrintModel>(json);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(Execute)}:: Failed to read {filePath}");
                return null;
            }
        }
    }
}
