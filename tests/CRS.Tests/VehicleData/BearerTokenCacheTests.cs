using System.Text;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.JsonWebTokens;

namespace CRS.Tests.VehicleData;

public class BearerTokenCacheTests
{
    /// <summary>
    /// A token valid for 60 minutes is reused by the second call, so there is one fetch. A token
    /// valid for only 1 minute already counts as stale, so each call fetches again.
    /// </summary>
    [Theory]
    [InlineData(60, 1)]
    [InlineData(1, 2)]
    public async Task GetJwtToken_KeepsTheTokenUntilTwoMinutesBeforeItsExpiry(int minutesValid, int expectedFetches)
    {
        int fetches = 0;
        var httpClient = Fake<ICrsBearerAuthenticationHttpClient>.Create((method, _) =>
        {
            // Counts every request the cache makes to the token client.
            fetches++;
            return Task.FromResult(Token(DateTimeOffset.UtcNow.AddMinutes(minutesValid)));
        });
        using var memoryCache = new MemoryCache(new MemoryCacheOptions());
        var cache = new BearerTokenCache(httpClient, memoryCache, ActivationHelperFunctions());

        var first = await cache.GetJwtToken();
        var second = await cache.GetJwtToken();

        Assert.Equal(expectedFetches, fetches);
        // The same instance comes back only when the second call was answered from the cache.
        Assert.Equal(expectedFetches == 1, ReferenceEquals(first, second));
    }

    /// <summary>An unsigned token expiring at <paramref name="expiry"/>, as the bearer-token service issues.</summary>
    private static JsonWebToken Token(DateTimeOffset expiry)
    {
        // JWT segments are base64url: no '=' padding, and '-' and '_' in place of '+' and '/'.
        static string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // The token has an empty signature segment. Its only claim is exp, in Unix seconds.
        return new JsonWebToken($"{Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}")}.{Encode($"{{\"exp\":{expiry.ToUnixTimeSeconds()}}}")}.");
    }

    private static IActivationHelperFunctions ActivationHelperFunctions()
    {
        // Any HTTP call the activation makes throws, so nothing here reaches a server.
        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new InvalidOperationException()));
        activation.StoreSettings.SetInfoSettings(Path.GetTempPath());
        SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        subscriptionInfo.LicenseCode = "ABCD1234";
        subscriptionInfo.DeviceID = "DEVICE-ID";
        // The fake answers only the getter by its compiled name; every other member returns null.
        IActivation activated = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? subscriptionInfo : null);
        return Fake<IActivationHelperFunctions>.Create((method, _) => method.Name == "get_Activation" ? activated : null);
    }
}
