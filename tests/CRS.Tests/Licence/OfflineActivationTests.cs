using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;

namespace CRS.Tests.Licence;

[Collection(nameof(AppConfiguration))]
public class OfflineActivationTests
{
    // As OfflineSingleSeatActivationViewModel.ActivationAsync: the typed activation code checked locally against the
    // identification code (ActivationHelperFunctions.ActivateOfflineSingleSeatLicenseAsync throws on the error).
    [Fact]
    public async Task Activate_Offline_WithAWrongActivationCode_IsRefused()
    {
        using var setup = new LicenceSetup();
        setup.Activation.Source = Source.OFFLINE;
        Assert.Equal(0, await setup.Activation.LoadSubscriptionInfo());
        var request = setup.Request("12345621", CRSProduct.CRS_PRODUCTID_STD_FULL, DateTime.Today.AddYears(1));
        request.CompleteActivationCode = "11111-22222-33333-44444-55555";

        int error = await setup.Activation.Activate(request);

        Assert.NotEqual(0, error);
        Assert.False(File.Exists(Path.Combine(setup.RootPath, "crs.xml")));
    }
}
