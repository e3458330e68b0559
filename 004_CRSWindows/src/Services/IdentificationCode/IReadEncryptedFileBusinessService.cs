namespace com.fennozo.CRS.Windows.Services.IdentificationCode
{
    using com.fennozo.CRS.Windows.Services.IdentificationCode.Models;

    /// <summary>
    /// Represents a business service for reading the encrypted fingerprint file.
    /// </summary>
    public interface IReadEncryptedFileBusinessService
    {
        /// <summary>
        /// Returns null instead of throwing when reading or decrypting fails.
        /// </summary>
        FingerPrintModel Execute(string filePath);
    }
}
