using System.IO;
using System.Net.Http;
using System.Xml.Linq;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;

namespace CRS.Tests.Subscription;

public class ShouldActivateTests
{
    [Fact]
    public async Task ShouldActivate_OnATamperedLicenceFile_AsksForActivationWithTheCompromisedError()
    {
        string rootPath = Directory.CreateTempSubdirectory("crs-tests-").FullName;
        // Every request made through this factory throws, so ShouldActivate has to reach its
        // answer from the licence file alone.
        var noServer = new StubHttpClientFactory(_ => throw new HttpRequestException("no server in this test"));
        // As ActivationHelperFunctions.InitialiseActivationObject does, with the temporary folder as RootPath.
        Activation activation = ActivationFactory.Make(ActivationInformationStoreType.XML, noServer);
        activation.StoreSettings.SetInfoSettings(rootPath);

        // crs.xml written by the library's writer from made-up values, then its end date edited.
        SubscriptionInfo info = SubscriptionInfoFactory.Make(activation.StoreSettings);
        info.LicenseType = LicenseType.SINGLESEAT;
        info.LicenseCode = "ABCD1234";
        info.ActivationCode = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
        info.DeviceID = "DEVICE-ID";
        info.EndDate = DateTime.Today.AddDays(10);
        info.ActivationDate = DateTime.Today;
        // The file comes from the library's own writer, so it matches what the library expects
        // until it is edited. The test requires the writer to return 0.
        Assert.Equal(0, await new SubscriptionInfoXMLWriter(activation.StoreSettings, new HashLibrary()).WriteSubscriptionInfo(info));
        string licenceFile = Path.Combine(rootPath, "crs.xml");
        XElement licence = XElement.Load(licenceFile);
        // Only the end date changes after writing, so the file no longer matches what the writer
        // produced. The "s" format is the sortable date-and-time pattern.
        licence.Element("EndDate").Value = DateTime.Today.AddYears(10).ToString("s");
        licence.Save(licenceFile);

        var result = (BoolResult)await activation.ShouldActivate("DEVICE-ID");

        Assert.True(result.Result);
        Assert.Equal((int)CRSSubscriptionErrors.SIXR_RSI_FILE_IS_COMPROMISED, result.Error);
        // A compromised licence file is expected to be deleted, not left for the next start.
        Assert.False(File.Exists(licenceFile));
        Directory.Delete(rootPath, true);
    }
}
