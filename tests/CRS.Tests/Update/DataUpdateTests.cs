using System.IO.Compression;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRS.Windows.Services.Compression;
using com.fennozo.CRS.Windows.Services.Compression.Models;
using com.fennozo.CRS.Windows.Services.DataManagement.Contracts;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.DrasaZo.Models;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Update;

/// <summary>
/// Tests in this collection do not run in parallel with each other, because they all set the shared
/// AppConfiguration.Instance.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class DataUpdateTests
{
    [Fact]
    public async Task DataUpdate_OnAnEmptyDataFolder_InstallsTheFullRelease()
    {
        using var setup = new UpdateSetup();

        ICheckDatabaseUpdateResultModel result = await setup.UpdateDataAsync();

        Assert.True(result.FullReleaseUpdateAvailable);
        // After the full release, the database version carries one more component than the release
        // version.
        Assert.Equal("2026.12.1", await setup.LocalData.GetCurrentDatabaseVersion());
        Assert.Equal("2026.12", await setup.LocalData.GetReleaseVersionAsync());
        var vehicleFiles = (await setup.LocalData.GetVehicleFileList()).Select(g => g.VehicleGraphicVehicleFileNr + ".mpfz");
        Assert.All(vehicleFiles, file => Assert.True(File.Exists(Path.Combine(setup.DataFolder, file)), file));
        Assert.True(File.Exists(Path.Combine(setup.DataFolder, "update_list_2026.12.1.xml")));
        // Once installed, the download folder is expected to be removed.
        Assert.False(Directory.Exists(setup.DownloadFolder));
    }

    [Fact]
    public async Task DataUpdate_AfterTheFullRelease_InstallsTheIncrementalUpdateAndThenFindsNone()
    {
        using var setup = new UpdateSetup();
        // The first run installs the full release, so the checked run below can find only the
        // incremental update.
        await setup.UpdateDataAsync();

        ICheckDatabaseUpdateResultModel result = await setup.UpdateDataAsync();

        Assert.True(result.DatabaseUpdateAvailable);
        Assert.Equal("2026.12.2", result.DatabaseRelease);
        // The order is as the check returns it: the database archive and update list first, then
        // the vehicle files.
        Assert.Equal(["crs_selection_2026.12.2.zip", "update_list_2026.12.2.xml", "0001001.mpfz", "0001011.mpfz"], result.UpdateFiles.Select(f => f.FileName));
        Assert.Equal("2026.12.2", await setup.LocalData.GetCurrentDatabaseVersion());
        var added = await setup.LocalData.GetVehicleWithGraphDataById(1011);
        Assert.Equal("0001011", added.VehicleGraphic.VehicleGraphicVehicleFileNr);
        Assert.True(File.Exists(Path.Combine(setup.DataFolder, "0001011.mpfz")));
        Assert.True(File.Exists(Path.Combine(setup.DataFolder, "update_list_2026.12.2.xml")));

        result = await setup.UpdateDataAsync();
        // A third check, after the incremental update is installed, must find neither kind of
        // update.
        Assert.False(result.FullReleaseUpdateAvailable || result.DatabaseUpdateAvailable);
    }

    [Fact]
    public async Task DataArchive_WithFolders_IsExtractedIntoThoseFolders()
    {
        using var setup = new UpdateSetup();
        string archive = Path.Combine(setup.Folder, "photos.zip");
        using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
        {
            // An explicit directory entry, as archive tools write one, must not be extracted as a
            // file.
            zip.CreateEntry("photos/");
            // This nested path makes the extraction create intermediate folders.
            using var writer = new StreamWriter(zip.CreateEntry("photos/0001001/front.jpg").Open());
            writer.Write("jpeg");
        }
        Directory.CreateDirectory(setup.DataFolder);

        await setup.Services.GetRequiredService<IProcessCompressedDataBusinessService>().ExtractFileAsync(
            new CompressedFileInfoModel { SourceArchiveFileName = archive, DestinationDirectoryName = setup.DataFolder });

        Assert.Equal("jpeg", File.ReadAllText(Path.Combine(setup.DataFolder, "photos", "0001001", "front.jpg")));
    }

    [Fact]
    public async Task Download_BrokenOff_ResumesFromWhereItStopped()
    {
        using var setup = new UpdateSetup();
        var file = new InitialDataFile { FileName = "release_2026.12.zip", Name = "release_2026.12.zip", Url = "release_2026.12.zip" };
        // The reference bytes are fetched directly, outside the services under test.
        byte[] whole = await new HttpClient().GetByteArrayAsync(StubServer.Url("files/crs-windows-production/release_2026.12.zip"));
        string outputFolder = Path.Combine(setup.Folder, "Temp");
        // Only the first third is kept as the partial file; for example, 900 bytes leaves 300. The
        // final comparison shows the rest was appended without losing or repeating bytes.
        await File.WriteAllBytesAsync(Path.Combine(outputFolder, file.FileName), whole[..(whole.Length / 3)]);

        await setup.Services.GetRequiredService<IDownloadService>().DownloadApi.DownloadToFileAsync(new ProcessDownloadModel
        {
            UpdateFile = file,
            OutputFolder = outputFolder,
            CancellationTokenSource = new CancellationTokenSource(),
        });

        Assert.Equal(whole, await File.ReadAllBytesAsync(Path.Combine(outputFolder, file.FileName)));
    }
}
