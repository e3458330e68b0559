namespace com.fennozo.CRS.Windows.Services.AzureComputerVision;

using System.IO;
using com.fennozo.CRSGlobals;

/// <summary>
/// Reads VINs from a picture through the OCR service.
/// </summary>
public interface IVinOcrBusinessService
{
    /// <summary>
    /// The VINs the OCR service recognises in <paramref name="image"/>.
    /// </summary>
    Task<List<VinOcrResult>> GetVinResults(Stream image, CancellationToken cancellationToken = default);
}
