namespace com.fennozo.CRS.Windows.Services.IdentificationCode
{
    using com.fennozo.CRS.Windows.Services.IdentificationCode.Models;

    /// <summary>
    /// Represents a business service for writing the fingerprint to an encrypted file.
    /// </summary>
    public interface IWriteDataToEncryptedFileBusinessService
    {
        /// <summary>
        /// The file must be readable by IReadEncryptedFileBusinessService.Execute from the same
        /// path.
        /// </summary>
        void Execute(FingerPrintModel fingerPrintModel, string filePath);
    }
}
