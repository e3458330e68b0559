using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Licence;

[Collection(nameof(AppConfiguration))]
public class OfflineActivationTests
{
    // As OfflineSingleSeatActivationViewModel.ActivationAsync: the typed activation code checked locally against the
    // identification code; ActivateOfflineSingleSeatLicenseAsync throws the refusal and no licence file is written.
    [Fact]
    public async Task ActivateOffline_WithAWrongActivationCode_IsRefused()
    {
        using var setup = new LicenceSetup();
        var helper = setup.Helper;
        // The ID code is made for the same licence code as the request, so the activation code is
        // the only part that does not match.
        var request = new ActivationInformation
        {
            LicenseCode = "12345621",
            Product = CRSProduct.CRS_PRODUCTID_STD_FULL,
            EndDate = DateTime.Today.AddYears(1),
            IDCode = setup.Services.GetRequiredService<ICRSIdentificationCodeService>().CreateIdCode("12345621", FPType.UNKNOWN),
            CompleteActivationCode = "11111-22222-33333-44444-55555",
            BuildType = CRSBuildType.Standard,
        };
        helper.Activation.Source = Source.OFFLINE;
        // 0 means the subscription info loaded without error, while a nonzero result is an error
        // code.
        Assert.Equal(0, await helper.Activation.LoadSubscriptionInfo());

        var refusal = await Assert.ThrowsAsync<CRSException>(() => helper.ActivateOfflineSingleSeatLicenseAsync(helper.Activation, request));

        Assert.Equal(31001, refusal.ErrorCode); // Activation.Errors.ACTIVATION_ACTIVATEASYNC_CALCULATEDACTIVATIONCODE_NOT_EQUAL
        // A refused activation leaves no licence file in the folder.
        Assert.False(File.Exists(Path.Combine(setup.Folder, "crs.xml")));
    }
}
