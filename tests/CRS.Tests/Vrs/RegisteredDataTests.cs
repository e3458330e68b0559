using System.IO;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models.Builders;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.VRS;

namespace CRS.Tests.Vrs;

public class RegisteredDataTests
{
    [Fact]
    public async Task RetrieveRegistrationData_GivesTheRdwDataOfTheRegistration_GzippedAndBase64Coded()
    {
        using var client = VrsSetup.BriviDexHelper().CreateBriviDexClient();
        var request = new VrdDataRequestInfoBuilder()
            .SetVrdRequestInfo(new VrdRequestInfoBuilder().SetRegistrationId("NL-REG-0001").SetVrdVersion("1.0").Build())
            .SetVrdRequestSettings(new VehicleRequestSettingsDefaultBuilder().SetCountry(1).SetCRSLanguage(2).SetDatabaseVersion("2026.12.1")
                .SetSofwareVersion("5.0").SetIdentificationCode("TEST-DEVICE").SetDevice("PC").SetOSVersion("WINDOWS").Build())
            .Build();

        var reply = await client.RegistrationData.RetrieveRegistrationDataAsync(request);
        // VrdResult is base64 text of compressed XML; DecodeAndDeflate gives the XML back.
        string xml = Utils.DecodeAndDeflate(reply.VrdDataInfo.VrdResult);
        var rdwData = (RdwData)new XmlSerializer(typeof(RdwData)).Deserialize(new StringReader(xml));

        // The country sent in the request settings comes back in the reply.
        Assert.Equal(1u, reply.Settings.Country);
        Assert.Equal("VOLKSWAGEN", rdwData.MerkBeschr);
        Assert.Equal(1190, rdwData.MassaLeegVrtg);
        Assert.Equal(428, rdwData.Lengte);
    }
}
