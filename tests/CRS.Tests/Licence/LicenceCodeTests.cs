using com.fennozo.CRSAppConfiguration;

namespace CRS.Tests.Licence;

[Collection(nameof(AppConfiguration))]
public class LicenceCodeTests
{
    /// <summary>
    /// The two codes share their first six digits and differ only in the last two.
    /// </summary>
    [Theory]
    [InlineData("12345621", true)]
    [InlineData("12345600", false)]
    public void ValidLicenseCode_AcceptsOnlyACodeWhoseLastTwoDigitsCheckTheFirstSix(string licenceCode, bool valid)
    {
        using var setup = new LicenceSetup();

        Assert.Equal(valid, setup.Helper.Activation.ValidLicenseCode(licenceCode));
    }
}
