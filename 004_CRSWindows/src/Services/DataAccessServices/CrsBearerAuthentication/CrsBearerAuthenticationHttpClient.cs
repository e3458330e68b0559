/*
 * Requests a bearer token by posting the active subscription's license code and device ID to the
 * configured token service. The response body is parsed as a JSON Web Token.
 */
using System.Net.Http.Json;
using System.Net.Http;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRS.Windows.HelperFunctions;
using Microsoft.IdentityModel.JsonWebTokens;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;

internal class CrsBearerAuthenticationHttpClient : ICrsBearerAuthenticationHttpClient
{
    private readonly HttpClient httpClient;
    private readonly IActivationHelperFunctions activationHelperFunctions;

    public CrsBearerAuthenticationHttpClient(
        HttpClient httpClient,
        IActivationHelperFunctions activationHelperFunctions
    )
    {
        this.httpClient = httpClient;
        this.activationHelperFunctions = activationHelperFunctions;
        this.httpClient.BaseAddress = new Uri(AppConfiguration.Instance.CrsBearerTokenBaseAddress);
    }

    public async Task<JsonWebToken> FetchBearerToken(CancellationToken cancellationToken = default)
    {
        await activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

        var subscriptionInfo = activationHelperFunctions.Activation.SubscriptionInfo;

        // The URL is joined by plain concatenation, so the configured address must end in "/". The
        // body is serialised with web defaults, giving the names licenseCode and deviceId.
        var response = await httpClient.PostAsJsonAsync(
            AppConfiguration.Instance.CrsBearerTokenBaseAddress + "Token/RequestToken",
            new
            {
                LicenseCode = subscriptionInfo.LicenseCode,
                DeviceId = subscriptionInfo.DeviceID
            },
            cancellationToken);

        // A non-success status throws HttpRequestException before any parsing.
        response.EnsureSuccessStatusCode();

        // The raw body text must itself be the encoded token; JsonWebToken throws if it cannot
        // read it as one.
        return new JsonWebToken(await response.Content.ReadAsStringAsync(cancellationToken));
    }
}
