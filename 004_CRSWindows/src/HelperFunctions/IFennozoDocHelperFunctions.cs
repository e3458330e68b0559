/*
 * Declares handling of a FennozoDocType document: get its type, resolve its path, download it with
 * cancellation and double-valued progress when DocumentNeedsToBeDownloaded says so, and turn a
 * named PDF into a ConvertDocument.
 */
using com.fennozo.CRS.Windows.Models;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IFennozoDocHelperFunctions : IGlobalHelperFunctions
    {
        string FennozoDocumentPath { get; set; }
        long DocumentSize { get; set; }
        bool DocumentNeedsToBeDownloaded { get; }

        FennozoDocType GetDocumentType();
        Task SetPathToDocumentAsync(FennozoDocType type);
        Task DownloadDocumentAsync(CancellationToken cancellationToken, System.IProgress<double> progress);
        ConvertDocument ConvertPDFToConvertDocument(string documentName);
    }
}
