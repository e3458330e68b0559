using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;

namespace CRS.Tests.Licence;

[Collection(nameof(AppConfiguration))]
public class OnlineActivationTests
{
    // What ActivationHelperFunctions.ActivateOnlineLicenseAsync asks the subscription service (OnlineActivationViewModel,
    // AutomaticActivationService): the stand-in refuses, ActivateOnlineLicenseAsync turns 1104 into
    // MESSAGE_SUBSCRIPTION_SERVICE_LICENSECODE_UNKNOWN for the failure page, and no licence file is written.
    [Fact]
    public async Task Activate_Online_AgainstTheStandIn_IsRefusedWithUnknownLicenceCode()
    {
        using var setup = new LicenceSetup();
        Assert.Equal(0, await setup.Activation.LoadSubscriptionInfo());
        setup.Activation.Source = Source.ONLINE;

        int error = await setup.Activation.Activate(setup.Request("12345621", CRSProduct.CRS_PRODUCTID_UKNOWN, DateTime.MinValue));

        Assert.Equal((int)SubscriptionServiceErrors.UNKNOWN_LICENSECODE, error);
        Assert.True(setup.Activation.IsSubscriptionServiceError(error));
        Assert.Equal(ActivationOutcome.InvalidCode, ActivationTelemetry.OutcomeOf(error));
        Assert.False(File.Exists(Path.Combine(setup.RootPath, "crs.xml")));
    }
}
