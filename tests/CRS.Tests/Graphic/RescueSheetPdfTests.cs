using com.fennozo.CRSAppConfiguration;
using Azure.Storage.Blobs;
using com.fennozo.CRS.Windows.Models.Preferences;
using CrsServices.Hosts;

namespace CRS.Tests.Graphic;

/// <summary>
/// The PDF version of the rescue sheet in Azure Blob storage (azurite at 127.0.0.1:10000), looked up as
/// VehicleGraphicViewModel.TryDownloadRemotePdfAsync does: the preferences' connection string and container, the blob
/// &lt;vehicle file name&gt;/&lt;id&gt;_&lt;LANG&gt;.pdf, its existence, its MD5 and the download to the temporary folder.
/// (The view model itself does not load here: its INotificationDialogService answers WPF's MessageBoxResult.)
/// </summary>
[Collection(nameof(AppConfiguration))]
public class RescueSheetPdfTests
{
    /// <summary>
    /// Reads the connection string and container from default CRSPreferences, as the view model
    /// does. CreateIfNotExists lets the first test run against an empty storage emulator.
    /// </summary>
    private static BlobContainerClient Container()
    {
        var preferences = new CRSPreferences();
        var container = new BlobContainerClient(preferences.ExternalGraphicContentConnectionString, preferences.ExternalGraphicContentContainer);
        container.CreateIfNotExists();
        return container;
    }

    [Fact]
    public async Task PdfInBlobStorageIsFoundAndDownloaded()
    {
        // A new GUID per run keeps blobs from earlier runs, which are never deleted, from
        // matching. The "N" format gives 32 hex digits with no hyphens.
        string vehicleFileName = "sheet-" + Guid.NewGuid().ToString("N");
        byte[] pdf = TinyPdf.Create(["Rescue sheet"]);
        // The blob name follows <vehicle file name>/<id>_<LANG>.pdf, here with id KB1 and language
        // ENU.
        await Container().GetBlobClient($"{vehicleFileName}/KB1_ENU.pdf").UploadAsync(new BinaryData(pdf));
        // The local name joins the same parts with "_" instead of "/".
        string local = Path.Combine(Path.GetTempPath(), $"{vehicleFileName}_KB1_ENU.pdf");

        // A new container client, not the one that uploaded, looks the blob up as the view model
        // would.
        BlobClient blob = Container().GetBlobClient($"{vehicleFileName}/KB1_ENU.pdf");
        Assert.True(await blob.ExistsAsync());
        // The storage service keeps an MD5 of the uploaded content in the blob properties, so it
        // must equal the hash of the local bytes.
        Assert.Equal(System.Security.Cryptography.MD5.HashData(pdf), (await blob.GetPropertiesAsync()).Value.ContentHash);
        await blob.DownloadToAsync(local);

        Assert.Equal(pdf, await File.ReadAllBytesAsync(local));
        File.Delete(local);
    }

    [Fact]
    public async Task PdfMissingFromBlobStorageIsNotFound()
    {
        string vehicleFileName = "sheet-" + Guid.NewGuid().ToString("N");

        // The name comes from a fresh GUID and nothing was uploaded under it, so the blob cannot
        // exist.
        Assert.False(await Container().GetBlobClient($"{vehicleFileName}/KB2_ENU.pdf").ExistsAsync());
    }
}
