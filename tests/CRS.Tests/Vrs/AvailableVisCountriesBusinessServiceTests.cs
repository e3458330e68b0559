using System.IO;
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace CRS.Tests.Vrs;

public class AvailableVisCountriesBusinessServiceTests
{
    /// <summary>
    /// The countries file lives at VIS/vis_countries.json under rootPath. A vrsAddress points the
    /// VRS client elsewhere.
    /// </summary>
    private static AvailableVisCountriesBusinessService Service(string rootPath, string vrsAddress = null)
        => new(VrsSetup.BriviDexHelper(vrsAddress), new FileSystemService(NullLogger<FileSystemService>.Instance),
            Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name == "get_RootPath" ? rootPath : null),
            Options.Create(new AppSettings { VisAvailableCountriesJsonFile = Path.Combine("VIS", "vis_countries.json") }),
            NullLogger<AvailableVisCountriesBusinessService>.Instance);

    [Fact]
    public async Task GetCountries_FetchesTheVrsCountriesOnce_ThenAnswersFromTheirJsonFile()
    {
        // Each test has its own root, deleted in finally even when an assertion fails.
        string rootPath = Directory.CreateTempSubdirectory("crs-vis-").FullName;
        try
        {
            // (The licence-plate countries carry WPF brushes: the VIN countries show the same cache without WPF.)
            var fetched = await Service(rootPath).GetVinCountriesAsync(CRSLocale.LOCALE_ENU, "LICENCE-1");

            // The fetched countries keep the order the VRS gives.
            Assert.Equal([CRSCountry.Netherlands, CRSCountry.Germany, CRSCountry.Sweden], fetched.Select(c => c.Country));
            Assert.True(File.Exists(Path.Combine(rootPath, "VIS", "vis_countries.json")));

            // A new service with no VRS to reach answers from the cached file.
            var cached = Service(rootPath, "http://127.0.0.1:9/vrs/");

            // The file gives back the same countries in the same order.
            Assert.Equal(fetched.Select(c => c.Country), (await cached.GetVinCountriesAsync(CRSLocale.LOCALE_ENU, "LICENCE-1")).Select(c => c.Country));
            // The eager load reads the file synchronously and finds all 3 countries.
            Assert.Equal(3, cached.EagerLoadVinCountriesFromFileSystemOrDefault(CRSLocale.LOCALE_ENU, []).Count);
            // The file answers only the locale that was fetched. German, with no VRS to reach,
            // gives an empty list.
            Assert.Empty(await cached.GetVinCountriesAsync(CRSLocale.LOCALE_GER, "LICENCE-1"));
        }
        finally
        {
            Directory.Delete(rootPath, recursive: true);
        }
    }

    [Fact]
    public async Task EagerLoad_AfterAFetchThatFailed_OffersTheDefaultCountries()
    {
        string rootPath = Directory.CreateTempSubdirectory("crs-vis-").FullName;
        try
        {
            // The VRS cannot be reached, so no countries file is ever written.
            var service = Service(rootPath, "http://127.0.0.1:9/vrs/");
            // A failed fetch gives an empty list rather than throwing.
            Assert.Empty(await service.GetVinCountriesAsync(CRSLocale.LOCALE_ENU, "LICENCE-1"));

            VinCountry germany = new(CRSCountry.Germany, "Germany");
            // With no file, the eager load returns the default it was given.
            Assert.Equal([germany], service.EagerLoadVinCountriesFromFileSystemOrDefault(CRSLocale.LOCALE_ENU, [germany]));
        }
        finally
        {
            Directory.Delete(rootPath, recursive: true);
        }
    }
}
