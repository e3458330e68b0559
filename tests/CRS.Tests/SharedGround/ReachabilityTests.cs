using System.Net.Http;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSAppConfiguration;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace CRS.Tests.SharedGround;

/// <summary>
/// These addresses are process-wide settings, hence the shared collection.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class ReachabilityTests
{
    [Fact]
    public async Task ExecuteAsync_MarksTheHostsThatAnswerAndTheOneThatDoesNot()
    {
        AppConfiguration.Instance.VrsServiceBaseAddress = StubServer.Url("vrs/");
        AppConfiguration.Instance.SubscriptionServiceBaseAddress = StubServer.Url("subscription");
        // This host is expected to be unreachable, and the assertion lists Update + KB as False.
        AppConfiguration.Instance.UpdateServiceBaseAddress = "http://127.0.0.1:9/";
        AppConfiguration.Instance.ApiBaseAddress = StubServer.Url("vehicledata/");
        // This is a plain factory from the default HTTP client registration, with none of the
        // program's handlers.
        var httpClientFactory = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
        var serviceList = new BuildListOfFennozoServicesBusinessService(NullLogger<BuildListOfFennozoServicesBusinessService>.Instance);
        var check = new CheckFennozoServicesReachabilityBusinessService(NullLogger<CheckFennozoServicesReachabilityBusinessService>.Instance, serviceList,
            new CheckFennozoServiceReachabilityBusinessService(NullLogger<CheckFennozoServiceReachabilityBusinessService>.Instance, httpClientFactory, serviceList));

        var services = await check.ExecuteAsync();

        // The names come in the order the service list builds them, and Assert.Equal compares that
        // order.
        Assert.Equal(
            ["VRS service: True", "Subscription service: True", "Update + KB service: False", "API service: True"],
            services.Select(s => $"{s.Name}: {s.IsReachable}"));
    }
}
