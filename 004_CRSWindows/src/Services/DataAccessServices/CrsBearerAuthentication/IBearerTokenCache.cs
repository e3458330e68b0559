using Microsoft.IdentityModel.JsonWebTokens;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;

/// <summary>
/// Caches the JSON WebToken stored in the CRS Bearer Token API
/// </summary>
public interface IBearerTokenCache
{
    /// <summary>
    /// Returns the JSON WebToken held by the cache.
    /// </summary>
    Task<JsonWebToken> GetJwtToken();
}
