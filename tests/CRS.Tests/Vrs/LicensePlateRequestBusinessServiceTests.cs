using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;

namespace CRS.Tests.Vrs;

public class LicensePlateRequestBusinessServiceTests
{
    /// <summary>
    /// Each test gets a new service with its own helper.
    /// </summary>
    private static ConcreteLicensePlateRequestBusinessService Service()
    {
        var briviDexHelper = VrsSetup.BriviDexHelper();
        return new ConcreteLicensePlateRequestBusinessService(NullLogger<IVehicleRequestBusinessService>.Instance,
            VrsSetup.RequestOperation(briviDexHelper), new ConcreteLicensePlateReplyBusinessService(VrsSetup.ReplyOperation()),
            Fake<com.fennozo.CRS.Windows.Services.ICRSPreferenceService>.Create());
    }

    [Theory]
    [InlineData("AB-123-C", new uint[] { 1001 })]
    [InlineData("GH456J", new uint[] { 1004, 1008 })]
    public async Task ExecuteAsync_AFoundPlate_GivesItsRegistrationWithTheVehiclesOfTheDatabase(string plate, uint[] recIds)
    {
        VehicleInfoReply reply = await Service().ExecuteAsync(new LicensePlateRequestInfo { Country = (int)CRSCountry.Netherlands, RegistrationNumber = plate });

        Assert.True(reply.RegistrationMatchesFound);
        Assert.Equal(1u, reply.NumberOfRegistrations);
        var registration = Assert.Single(reply.VehicleResults);
        Assert.Equal(recIds, registration.CRSResults.Select(r => r.RecId));
        // Every result names a file ending in .mpfz.
        Assert.All(registration.CRSResults, r => Assert.EndsWith(".mpfz", r.CRSFileName));
    }

    /// <summary>
    /// Both cases share StatusCode 9; only StatusCodeExt tells them apart.
    /// </summary>
    [Theory]
    [InlineData("ZZ999Z", 9)]
    [InlineData("TOO-LONG-1", 3)]
    public async Task ExecuteAsync_APlateNotFoundOrNotValid_GivesNoMatchWithTheReason(string plate, int statusCodeExt)
    {
        VehicleInfoReply reply = await Service().ExecuteAsync(new LicensePlateRequestInfo { Country = (int)CRSCountry.Netherlands, RegistrationNumber = plate });

        Assert.False(reply.RegistrationMatchesFound);
        // No match gives null VehicleResults, not an empty list.
        Assert.Null(reply.VehicleResults);
        Assert.Equal(9, reply.RequestStatus.StatusCode);
        Assert.Equal(statusCodeExt, reply.RequestStatus.StatusCodeExt);
    }
}
