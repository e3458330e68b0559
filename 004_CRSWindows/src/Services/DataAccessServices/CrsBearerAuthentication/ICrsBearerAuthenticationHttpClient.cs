using Microsoft.IdentityModel.JsonWebTokens;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;

/// <summary>
/// Fetches a JSON WebToken from the CRS Bearer Token API
/// </summary>
public interface ICrsBearerAuthenticationHttpClient
{
    /// <summary>
    /// Requests a new token; cancellationToken is passed to the HTTP request.
    /// </summary>
    Task<JsonWebToken> FetchBearerToken(CancellationToken cancellationToken = default);
}
