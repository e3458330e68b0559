using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Graphic;

/// <summary>
/// The documents as DocumentViewerViewModel gets them through FennozoDocHelperFunctions: found at the document service,
/// downloaded into the document folder, then opened by the PDF renderer page by page.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class DocumentTests
{
    [Fact]
    public async Task LicenceAgreementIsDownloadedAndItsPagesRead()
    {
        // GraphicSetup writes the process-wide AppConfiguration.Instance. The class therefore sits
        // in the AppConfiguration collection, whose tests xUnit runs one at a time.
        using var setup = new GraphicSetup(DatabaseSource.Local);
        var documents = setup.Services.GetRequiredService<IFennozoDocHelperFunctions>();

        // The setup starts with an empty document folder, so the first lookup must report that a
        // download is needed.
        await documents.SetPathToDocumentAsync(FennozoDocType.LICENSE_AGREEMENT);
        Assert.True(documents.DocumentNeedsToBeDownloaded);
        await documents.DownloadDocumentAsync(CancellationToken.None, new Progress<double>());
        // Called again after the download, so DocumentNeedsToBeDownloaded is worked out anew from
        // the file now on disk.
        await documents.SetPathToDocumentAsync(FennozoDocType.LICENSE_AGREEMENT);

        Assert.False(documents.DocumentNeedsToBeDownloaded);
        Assert.Equal(Path.Combine(setup.DocumentFolder, "license_agreement_enu.pdf"), documents.FennozoDocumentPath);
        // Initialize runs before the first PdfDocument.Load.
        Patagames.Pdf.Net.PdfCommon.Initialize();
        using var pdf = Patagames.Pdf.Net.PdfDocument.Load(documents.FennozoDocumentPath);
        Assert.Equal(3, pdf.Pages.Count);
    }
}
