using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Builders;
using CRS.Tests.Support;

namespace CRS.Tests.BriviDex;

/// <summary>
/// Sends a licence plate request through BriviDexClient against a fake HTTP factory, so no server
/// is reached. Both the posted request and the parsing of a fixed reply are checked.
/// </summary>
public class LicensePlateRequestTests
{
    private static readonly XNamespace Ns = "http://schemas.fennozo.com/service";

    // An lp_reply as the VRS sends it (element names from the [XmlRoot]/[XmlElement] attributes of the reply models).
    private const string Reply = """
        <lp_reply xmlns="http://schemas.fennozo.com/service">
          <license_plate_info>
            <license_plate_reg>AB-123-CD</license_plate_reg>
            <req_status><status_code>1</status_code><status_desc>Found</status_desc><status_code_ext>0</status_code_ext></req_status>
            <reg_qty>1</reg_qty>
            <license_plate_results>
              <license_plate_result>
                <reg_description>Volkswagen Golf 1.4 TSI</reg_description>
                <reg_id>REG-4711</reg_id>
                <crs_qty>1</crs_qty>
                <crs_status><status_code_ext>3</status_code_ext><status_desc_ext>Exact match</status_desc_ext></crs_status>
                <crs_results>
                  <crs_result><rec_id>12345</rec_id><desc>Golf VII</desc><crs_file_version>2</crs_file_version><crs_file_name>12345.mpfz</crs_file_name></crs_result>
                </crs_results>
              </license_plate_result>
            </license_plate_results>
          </license_plate_info>
          <settings><country>1</country><database_version>2024.10</database_version></settings>
        </lp_reply>
        """;

    [Fact]
    public async Task RequestLicensePlate_PostsThePlateAndParsesTheVrsReply()
    {
        // The stub handler fills these, so the request can be inspected after the call. If the
        // client never sends, sent stays null and the asserts below fail on it.
        HttpRequestMessage sent = null;
        string sentXml = null;
        var factory = new StubHttpClientFactory(async request =>
        {
            sent = request;
            // The body is read inside the handler, while the request is being sent, so the posted
            // XML can be parsed after the call returns.
            sentXml = await request.Content.ReadAsStringAsync();
            return new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(Reply, Encoding.UTF8, "application/xml") };
        });
        // Built as ConcreteLicensePlateCreateVehicleRequestInfo and VehicleRequestOperation do.
        VehicleRequestInfo requestInfo = new LicensePlateVehicleRequestInfoBuilder()
            .SetVehicleRegistrationInfo(new LicensePlateRegistrationInfoBuilder().SetVehicleRegistration("AB-123-CD").Build())
            .SetVehicleRequestSettings(new VehicleRequestSettingsDefaultBuilder()
                .SetCountry(1).SetCRSLanguage(1).SetDatabaseVersion("2024.10").SetSofwareVersion("5.0")
                .SetIdentificationCode("DEVICE-ID").SetDevice("PC").SetOSVersion("WINDOWS").Build())
            .Build();

        using BriviDexClient client = new BriviDexClientBuilder()
            .SetVRSServer("http://vrs.test/", "user", "secret")
            .SetHttpClientFactory(factory)
            .Build();
        var reply = await client.LicensePlate.RequestLicensePlate(requestInfo);

        Assert.Equal(HttpMethod.Post, sent.Method);
        Assert.Equal("http://vrs.test/VehicleRegistrationService/VehicleRegistrationService/licenseplaterequest", sent.RequestUri.ToString());
        // Only the scheme is checked. The encoded user and password are not.
        Assert.Equal("Basic", sent.Headers.Authorization?.Scheme);
        // The posted elements live in the service namespace. Without the Ns prefix, Element finds
        // nothing and returns null.
        Assert.Equal("AB-123-CD", XDocument.Parse(sentXml).Root.Element(Ns + "license_plate_info").Element(Ns + "license_plate_reg").Value);

        Assert.Equal("AB-123-CD", reply.LicensePlateInfo.VehicleRegistration);
        Assert.Equal(1, reply.LicensePlateInfo.RequestStatus.StatusCode);
        // Assert.Single fails on zero or several results and returns the only one.
        var vehicle = Assert.Single(reply.LicensePlateInfo.Results);
        Assert.Equal("REG-4711", vehicle.RegistrationId);
        // StatusCodeExt is compared as the string "3", while RequestStatus.StatusCode is compared
        // as the number 1: the two reply models type them differently.
        Assert.Equal("3", vehicle.CRSStatus.StatusCodeExt);
        // The u suffix matches RecId's unsigned type, so Assert.Equal compares like with like.
        Assert.Equal(12345u, Assert.Single(vehicle.CRSResults).RecId);
        Assert.Equal("2024.10", reply.Settings.DatabaseVersion);
    }
}
