// Stand-in for the bearer-token (sign-in) service: an unsigned token with an expiry.
using System.Text;
using System.Text.Json;

namespace CrsServices.Hosts;

/// <summary>
/// Bearer-token service: POST {token}/Token/RequestToken with the licence code and device id as JSON
/// (CrsBearerAuthenticationHttpClient.FetchBearerToken) answers the token as plain text. A plain stand-in for the
/// sign-in: it issues an unsigned JWT (alg "none") for the licence code and device id, valid for one hour (exp).
/// </summary>
public static class TokenHost
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

    public static void MapTokenHost(this WebApplication app)
    {
        app.MapPost($"/{ServiceHosts.Token}/Token/RequestToken", (TokenRequest request) =>
        {
            var now = DateTimeOffset.UtcNow;
            string header = Encode(new { alg = "none", typ = "JWT" });
            string payload = Encode(new
            {
                sub = request.LicenseCode,
                device_id = request.DeviceId,
                iat = now.ToUnixTimeSeconds(),
                exp = now.Add(Lifetime).ToUnixTimeSeconds(),
            });
            return Results.Text($"{header}.{payload}.", "text/plain");
        });
    }

    private static string Encode(object value)
        => Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>The body of Token/RequestToken.</summary>
    public sealed record TokenRequest(string LicenseCode, string DeviceId);
}
