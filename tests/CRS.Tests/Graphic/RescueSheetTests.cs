using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;

namespace CRS.Tests.Graphic;

/// <summary>
/// The rescue sheet as VehicleGraphicViewModel.LoadSVG asks the graphic service router for it: the SVG written to the
/// temporary folder, from the local engine or from the graphic service, carrying the registration data from the VRS.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class RescueSheetTests
{
    /// <summary>
    /// Positional values: plate, type, weight 1650 and version 1.0. The sheet must show the plate
    /// and the weight as "1650 kg".
    /// </summary>
    private static readonly SvgMetaData Registration = new("AB-123-C", "Plug-in hybrid", 1650, new Version(1, 0));

    [Fact]
    public async Task LocalEngineWritesTheSheetOfTheVehicleWithItsRegistration()
    {
        using var setup = new GraphicSetup(DatabaseSource.Local);

        // The vehicle file name is the id padded to seven digits: 1001 gives "0001001".
        SvgLink link = await setup.Router.GetSvg(1001, new Dimensions(600, 800), Registration, new Progress<string>(), CancellationToken.None);

        Assert.Equal("0001001", link.VehicleFileName);
        string svg = await File.ReadAllTextAsync(link.Uri.LocalPath);
        // The SVG is written under the setup's temporary folder, not beside the .mpfz files.
        Assert.StartsWith(setup.TempFolder, link.Uri.LocalPath);
        Assert.Contains("Volkswagen Golf VIII", svg);
        Assert.Contains("AB-123-C", svg);
        Assert.Contains("1650 kg", svg);
    }

    [Fact]
    public async Task GraphicServiceAnswersTheSheetWithTheRegistrationItWasGiven()
    {
        // With DatabaseSource.Online, the router asks the remote graphic service rather than the
        // local engine.
        using var setup = new GraphicSetup(DatabaseSource.Online);

        SvgLink link = await setup.Router.GetSvg(1004, new Dimensions(600, 800), Registration, new Progress<string>(), CancellationToken.None);

        Assert.Equal("0001004", link.VehicleFileName);
        string svg = await File.ReadAllTextAsync(link.Uri.LocalPath);
        Assert.Contains("Tesla Model 3", svg);
        Assert.Contains("AB-123-C", svg);
        Assert.Contains("1650 kg", svg);
    }

    [Fact]
    public async Task VehicleWithoutGraphicIsNotFoundAtTheGraphicService()
    {
        using var setup = new GraphicSetup(DatabaseSource.Online);

        // No registration data is passed here. The graphic service has no sheet for id 9999, and
        // the router surfaces that as FileNotFoundException.
        await Assert.ThrowsAsync<FileNotFoundException>(() =>
            setup.Router.GetSvg(9999, new Dimensions(600, 800), null, new Progress<string>(), CancellationToken.None));
    }

    [Fact]
    public async Task VehicleWithoutItsMpfzFailsInTheLocalEngine()
    {
        using var setup = new GraphicSetup(DatabaseSource.Local);
        // Removes only the .mpfz file of vehicle 1003, named by the same seven-digit padding, and
        // leaves the database untouched.
        File.Delete(Path.Combine(setup.DataFolder, "0001003.mpfz"));

        var error = await Assert.ThrowsAsync<com.fennozo.CRS.Windows.Models.Exceptions.CRSException>(() =>
            setup.Router.GetSvg(1003, new Dimensions(600, 800), null, new Progress<string>(), CancellationToken.None));
        // The test pins the error code only, not the message.
        Assert.Equal(38204, error.ErrorCode);
    }
}
