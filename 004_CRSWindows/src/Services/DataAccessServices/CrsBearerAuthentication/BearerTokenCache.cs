/*
 * Serves a bearer token for the current subscription from an in-memory cache. The HTTP client is
 * called for a new token only when no unexpired entry exists for that subscription's device and
 * license.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.JsonWebTokens;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;

/// <summary>
/// Caches the JSON WebToken stored in the CRS Bearer Token API
/// </summary>
internal class BearerTokenCache(
    ICrsBearerAuthenticationHttpClient httpClient,
    IMemoryCache memoryCache,
    IActivationHelperFunctions activationHelperFunctions
) : IBearerTokenCache
{
    private readonly ICrsBearerAuthenticationHttpClient httpClient = httpClient;
    private readonly IMemoryCache memoryCache = memoryCache;
    private readonly IActivationHelperFunctions activationHelperFunctions = activationHelperFunctions;

    /// <summary>
    /// Retrieves a JSON Bearer Token
    /// </summary>
    public async Task<JsonWebToken> GetJwtToken()
    {
        await activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

        var subscriptionInfo = activationHelperFunctions.Activation.SubscriptionInfo;

        // Anonymous types compare by value. A change of DeviceID or LicenseCode therefore misses
        // the cache and fetches a fresh token.
        var cacheKey = new
        {
            name = "crsJwtToken",
            subscriptionInfo.DeviceID,
            subscriptionInfo.LicenseCode
        };

        return await memoryCache.GetOrCreateAsync(
            cacheKey,
            async cacheEntry =>
            {
                var jwtToken = await httpClient.FetchBearerToken();

                // The entry expires two minutes before the token does: a token valid for 60
                // minutes is served from the cache for 58.
                cacheEntry.SetAbsoluteExpiration(jwtToken.ValidTo.AddMinutes(-2));

                return jwtToken;
            });
    }
}
