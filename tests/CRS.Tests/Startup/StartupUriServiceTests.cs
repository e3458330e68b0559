using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;

namespace CRS.Tests.Startup;

/// <summary>
/// Deep links (<c>fennozo.crs://startview?page=...</c>) through StartupUriService, as the program runs it behind the
/// licence check: the activation reports a licensed product, the mediator carries the navigation.
/// </summary>
public class StartupUriServiceTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the recorded list and the mediator start empty
    /// each time.
    /// </summary>
    private readonly List<(string Token, object Args)> _notified = [];
    private readonly CRSMediatorService _mediator = new();

    [Fact]
    public async Task NumberPlateLink_ForALicencePlateEdition_OpensTheLicencePlateSelectionWithThePlate()
    {
        var service = CreateService(CRSProduct.CRS_PRODUCTID_RDW);

        // The page name is mixed case, the country is spelled out and the state is lower case. The
        // state comes back upper-cased.
        await service.ProcessStartUpUriAsync(new Uri("fennozo.crs://startview?page=NumberPlate&regnr=AB-123-C&country=USA&state=tx"));

        var (token, args) = Assert.Single(_notified);
        Assert.Equal("GoToLicencePlateSelectionFromURL", token);
        var message = Assert.IsType<RegistrationInfoMessage>(args);
        Assert.Equal("AB-123-C", message.RegNr);
        Assert.Equal(CRSCountry.USA, message.RegCountry);
        Assert.Equal("TX", message.UsaStateAbbr);
    }

    [Fact]
    public async Task NumberPlateLink_WithAFinnishVehicleType_CarriesTheVehicleType()
    {
        var service = CreateService(CRSProduct.CRS_PRODUCTID_RDW_PLUS);

        // "numberplate" in lower case is accepted as well as "NumberPlate".
        await service.ProcessStartUpUriAsync(new Uri("fennozo.crs://startview?page=numberplate&regnr=ABC-123&country=Finland&vehicle_type=tractor"));

        var message = Assert.IsType<RegistrationInfoMessage>(Assert.Single(_notified).Args);
        Assert.Equal(FinlandVehicleTypeCode.TractorOrMobileMachinery, message.FinlandVehicleTypeCode);
    }

    [Fact]
    public async Task VinLink_ForAVinEdition_OpensTheVinSelection()
    {
        var service = CreateService(CRSProduct.CRS_PRODUCTID_VIN);

        await service.ProcessStartUpUriAsync(new Uri("fennozo.crs://startview?page=vincode&vin=WVWZZZ1KZAW000001&country=Germany"));

        var (token, args) = Assert.Single(_notified);
        Assert.Equal("GoToVINCodeSelectionFromURL", token);
        Assert.Equal("WVWZZZ1KZAW000001", Assert.IsType<RegistrationInfoMessage>(args).RegNr);
    }

    [Theory]
    [InlineData("fennozo.crs://startview?page=vincode&vin=WVWZZZ1KZAW000001&country=Germany")] // a page the edition does not hold
    [InlineData("fennozo.crs://startview?page=numberplate&country=Netherlands")]                // no plate
    [InlineData("fennozo.crs://startview?page=unknownpage&regnr=AB-123-C&country=Netherlands")] // no such page
    [InlineData("fennozo.crs://subscription?page=numberplate&regnr=AB-123-C&country=Netherlands")] // not the start view
    [InlineData("fennozo.crs://startview")]                                                      // no query
    public async Task MalformedOrRefusedLink_NavigatesNowhere(string link)
    {
        var service = CreateService(CRSProduct.CRS_PRODUCTID_RDW);

        await service.ProcessStartUpUriAsync(new Uri(link));

        Assert.Empty(_notified);
    }

    [Fact]
    public async Task Link_WhenTheLicenceCannotBeLoaded_IsRefusedWithTheLicenceError()
    {
        // A nonzero load result stops the link, with that code as the exception's ErrorCode.
        var service = CreateService(CRSProduct.CRS_PRODUCTID_RDW, loadError: 1104);

        var exception = await Assert.ThrowsAsync<CRSException>(
            () => service.ProcessStartUpUriAsync(new Uri("fennozo.crs://startview?page=numberplate&regnr=AB-123-C&country=Netherlands")));

        Assert.Equal(1104, exception.ErrorCode);
        Assert.Empty(_notified);
    }

    private StartupUriService CreateService(CRSProduct product, int loadError = 0)
    {
        // Every navigation token is recorded, so any unexpected notification shows up in the list.
        // foreach gives each lambda its own token.
        foreach (var token in new[] { "GoToLicencePlateSelectionFromURL", "NewLPFromURLReceived", "GoToVINCodeSelectionFromURL", "NewVINFromURLReceived", "GoToMainMenu" })
        {
            _mediator.Subscribe(token, args => _notified.Add((token, args)));
        }
        // Both queries answer false, so the app is on neither page when the link arrives.
        _mediator.Subscribe("IsOnLicencePlatePage", () => false);
        _mediator.Subscribe("IsOnVinPage", () => false);

        // LoadSubscriptionInfo returns loadError, and the subscription info carries only the
        // product under test.
        var activation = Fake<IActivation>.Create((m, _) => m.Name switch
        {
            nameof(IActivation.LoadSubscriptionInfo) => Task.FromResult(loadError),
            "get_SubscriptionInfo" => new CRSSubscriptionInfo(null, null) { Product = product },
            _ => null,
        });
        // The same fake serves InitialiseActivationObject and the Activation getter, whichever the
        // service uses.
        var activationHelper = Fake<IActivationHelperFunctions>.Create((m, _) => m.Name switch
        {
            nameof(IActivationHelperFunctions.InitialiseActivationObject) or "get_Activation" => activation,
            _ => null,
        });
        var preferences = Fake<ICRSPreferenceService>.Create((m, _) => m.Name == nameof(ICRSPreferenceService.Load) ? new CRSPreferences() : null);

        return new StartupUriService(NullLogger<StartupUriService>.Instance, _mediator, activationHelper, preferences);
    }
}
