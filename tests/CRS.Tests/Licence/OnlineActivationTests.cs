using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Fennozo.Resources.Windows;

namespace CRS.Tests.Licence;

[Collection(nameof(AppConfiguration))]
public class OnlineActivationTests
{
    // The two calls OnlineActivationViewModel.OnlineActivationAsync (online page) and AutomaticActivationService.ActivateOnlineAsync
    // (command line `licencecode=`) make. The stand-in refuses with 1104: the page goes to the failure page with this message,
    // ExecuteAsync returns string.IsNullOrEmpty(message) = false and App shuts down with exit code 1. Neither caller runs whole
    // here: the view model's method and ExecuteAsync's first step (LoadActivationAsync -> ActivationHelperFunctions.ShouldActivate)
    // name System.Windows.Application, whose assembly (PresentationFramework) the JIT must load and Linux doesn't have.
    [Fact]
    public async Task ActivateOnline_AgainstTheStandIn_EndsOnTheFailurePathWithTheRefusalMessage()
    {
        using var setup = new LicenceSetup();
        var helper = setup.Helper;
        Assert.True(helper.Activation.ValidLicenseCode("12345621"));

        // The request names no product, and its end date is DateTime.MinValue.
        ActivationInformation request = await helper.GenerateActivationInformationAsync("12345621", CRSProduct.CRS_PRODUCTID_UKNOWN, DateTime.MinValue, CRSBuildType.Standard, "");
        string message = await helper.ActivateOnlineLicenseAsync(helper.Activation, request, setup.Preferences);

        // The resource text is filled with the error code, a line break and the support contact.
        Assert.Equal(string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_LICENSECODE_UNKNOWN, 1104, Environment.NewLine, ContactInfoModel.SupportContactInfo), message);
        Assert.False(File.Exists(Path.Combine(setup.Folder, "crs.xml")));
    }
}
