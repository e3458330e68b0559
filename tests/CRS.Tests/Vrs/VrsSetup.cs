using System.Net.Http;
using com.fennozo.BriviDex.Models.Builders;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;

namespace CRS.Tests.Vrs;

/// <summary>
/// The program's VRS services pointed at the stand-in's VRS (CRS_STUB_URL), as they run after the licence check:
/// the request settings carry a device id instead of the activation's.
/// </summary>
public static class VrsSetup
{
    /// <summary>
    /// Every CreateClient call gets a new HttpClient whatever name is asked for, and one factory is
    /// shared by all callers.
    /// </summary>
    public static IHttpClientFactory HttpClientFactory { get; } = Fake<IHttpClientFactory>.Create((_, _) => new HttpClient());

    public static BriviDexHelperFunctions BriviDexHelper(string vrsAddress = null)
    {
        // With no address given, requests go to the server's "vrs/" path.
        var preferences = new CRSPreferences { VrsServiceBaseAddress = vrsAddress ?? StubServer.Url("vrs/") };
        // Only Load answers, with the preferences built above; every other member of the fake
        // returns null, so code reaching past Load gets null back.
        var preferenceService = Fake<ICRSPreferenceService>.Create((method, _) => method.Name == nameof(ICRSPreferenceService.Load) ? preferences : null);
        return new BriviDexHelperFunctions(preferenceService, HttpClientFactory, NullLogger<BriviDexHelperFunctions>.Instance);
    }

    /// <summary>
    /// The first argument of CreateVehicleRequestSettingsAsync must be an IRequestInfo. Only its
    /// country reaches the settings, and every other field is fixed. Vehicle info is always
    /// allowed, and any member not listed returns null.
    /// </summary>
    public static IVehicleRequestOperationBusinessService RequestOperation(IBriviDexHelperFunctions briviDexHelper)
        => Fake<IVehicleRequestOperationBusinessService>.Create((method, args) => method.Name switch
        {
            nameof(IVehicleRequestOperationBusinessService.CreateVehicleRequestSettingsAsync) => Task.FromResult(new VehicleRequestSettingsDefaultBuilder()
                .SetCountry(((IRequestInfo)args[0]).Country).SetCRSLanguage((int)CRSLocale.LOCALE_ENU).SetDatabaseVersion("2026.12.1")
                .SetSofwareVersion("5.0").SetIdentificationCode("TEST-DEVICE").SetDevice("PC").SetOSVersion("WINDOWS").Build()),
            nameof(IVehicleRequestOperationBusinessService.CreateVRSClient) => briviDexHelper.CreateBriviDexClient(),
            nameof(IVehicleRequestOperationBusinessService.CanRequestForVehicleInfoAsync) => Task.FromResult(true),
            _ => null,
        });

    /// <summary>The reply side as the program registers it; the activation it needs only for status 9/2 is not reached.</summary>
    public static IVehicleReplyOperationBusinessService ReplyOperation()
        => new VehicleReplyOperationBusinessService(NullLogger<IVehicleReplyOperationBusinessService>.Instance,
            Fake<IActivationHelperFunctions>.Create(), Fake<ICRSPreferenceService>.Create(), Fake<IAutomaticActivationService>.Create());
}
