using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRS.Windows.Services.DataManagement.Contracts;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.Update.Software;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Update;

[Collection(nameof(AppConfiguration))]
public class SoftwareUpdateTests
{
    [Fact]
    public async Task SoftwareUpdate_OfAnOlderVersion_IsFoundAndItsInstallerDownloaded()
    {
        // The Fake IDeviceInfo reads SoftwareVersion at call time. That is why setting it in the
        // initializer, after the constructor has run, still takes effect.
        using var setup = new UpdateSetup { SoftwareVersion = "1.0.0" };

        CheckSoftwareUpdateResult result = await setup.Services.GetRequiredService<IAvailableSoftwareUpdateService>()
            .GetAvailableSoftwareUpdate(new CancellationTokenSource());

        Assert.True(result.SoftwareUpdateAvailable);
        Assert.Equal(("1.1.0", "CRS_Setup_1.1.0.msi"), (result.SoftwareRelease, result.SoftwareUpdateFile.FileName));
        // UpdateSetup creates Temp but not Download, so the test creates the download folder
        // itself.
        Directory.CreateDirectory(setup.DownloadFolder);
        await setup.Services.GetRequiredService<IDownloadService>().DownloadApi.DownloadToFileAsync(new ProcessDownloadModel
        {
            UpdateFile = result.SoftwareUpdateFile,
            OutputFolder = setup.DownloadFolder,
            CancellationTokenSource = new CancellationTokenSource(),
        });
        // A length above zero proves only that something was written, not which bytes.
        Assert.True(new FileInfo(Path.Combine(setup.DownloadFolder, "CRS_Setup_1.1.0.msi")).Length > 0);
    }

    [Fact]
    public async Task SoftwareUpdate_OfTheLatestVersion_IsNotFound()
    {
        // This is the same version as the newest one offered, so an equal version must count as no
        // update.
        using var setup = new UpdateSetup { SoftwareVersion = "1.1.0" };

        CheckSoftwareUpdateResult result = await setup.Services.GetRequiredService<IAvailableSoftwareUpdateService>()
            .GetAvailableSoftwareUpdate(new CancellationTokenSource());

        Assert.False(result.SoftwareUpdateAvailable);
        Assert.Null(result.SoftwareUpdateFile);
    }
}
