using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;

namespace CRS.Tests.Vrs;

public class VinRequestBusinessServiceTests
{
    [Fact]
    public async Task ExecuteAsync_AFoundVin_GivesItsRegistrationWithTheVehicleOfTheDatabase()
    {
        var service = new ConcreteVINRequestBusinessService(VrsSetup.RequestOperation(VrsSetup.BriviDexHelper()),
            new ConcreteVINReplyBusinessService(VrsSetup.ReplyOperation()), Fake<com.fennozo.CRS.Windows.Services.ICRSPreferenceService>.Create());

        // A VIN travels in the RegistrationNumber field.
        VehicleInfoReply reply = await service.ExecuteAsync(new VINRequestInfo { Country = (int)CRSCountry.Netherlands, RegistrationNumber = "WVWZZZCDZMW000001" });

        Assert.True(reply.RegistrationMatchesFound);
        // There is one registration, carrying the single record 1001.
        Assert.Equal([1001u], Assert.Single(reply.VehicleResults).CRSResults.Select(r => r.RecId));
    }
}
