using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using Microsoft.IdentityModel.JsonWebTokens;
using System.Threading;

namespace com.fennozo.CRS.Windows.Telemetry;

// The exporter's token supply.
// It answers at once from a standing value that is refreshed in the background, and it never waits
// on a renewal apart from a short wait for the very first fetch.
// With no usable token the call goes out without one.
internal sealed class ExportBearerToken
{
    /// <summary>
    /// Renewal starts once a minute or less is left, so a fresh token is usually in place before
    /// the standing one lapses.
    /// </summary>
    private static readonly TimeSpan RefreshBeforeExpiry = TimeSpan.FromMinutes(1);
    private static readonly TimeSpan RetryAfterFailure = TimeSpan.FromMinutes(1);

    private static readonly TimeSpan FirstFetchWait = TimeSpan.FromMilliseconds(1000);

    private readonly IBearerTokenCache _tokenCache;
    private readonly TimeProvider _clock;
    private readonly object _refreshGate = new();

    private JsonWebToken _token;
    private Task _refresh;
    /// <summary>
    /// MinValue means no back-off is in force until the first failure sets one.
    /// </summary>
    private DateTimeOffset _retryNotBefore = DateTimeOffset.MinValue;

    public ExportBearerToken(IBearerTokenCache tokenCache)
        : this(tokenCache, TimeProvider.System)
    {
    }

    internal ExportBearerToken(IBearerTokenCache tokenCache, TimeProvider clock)
    {
        _tokenCache = tokenCache;
        _clock = clock;
    }

    // The Bearer token to attach to an export, or null to send the call without one.
    // This may wait a second once per application run, for the first fetch.
    // Every call after that answers at once from the standing value.
    public string Current
    {
        get
        {
            if (Volatile.Read(ref _refresh) is null)
            {
                RefreshInBackground();
                // The task is read again because the back-off may have kept it from starting. The
                // wait is capped at FirstFetchWait; on a timeout the fetch keeps running and this
                // call goes out without a token.
                try { Volatile.Read(ref _refresh)?.Wait(FirstFetchWait); }
                catch (Exception) { }
            }

            var token = Volatile.Read(ref _token);
            var now = _clock.GetUtcNow().UtcDateTime;

            // Close to expiry, start the renewal now; the old value stays in force until it has succeeded.
            // The standing token expired is never handed back.
            if (token is null || ExpiresBefore(token, now + RefreshBeforeExpiry))
                RefreshInBackground();

            if (token is not null && !ExpiresBefore(token, now))
                return token.EncodedToken;

            return null; // nothing usable: sent as-is, and the back-off holds the fetch back
        }
    }

    /// <summary>
    /// A ValidTo of DateTime.MinValue counts as never expiring, so such a token is never renewed
    /// for age and never withheld.
    /// </summary>
    private static bool ExpiresBefore(JsonWebToken token, DateTime moment)
        => token.ValidTo != DateTime.MinValue && token.ValidTo <= moment;

    // One refresh in flight at a time, and none at all inside the back-off window.
    private void RefreshInBackground()
    {
        lock (_refreshGate)
        {
            // A second caller arriving while a fetch runs returns here instead of starting
            // another.
            if (_refresh is { IsCompleted: false }) return;
            if (_clock.GetUtcNow() < _retryNotBefore) return;

            _refresh = Task.Run(RefreshAsync);
        }
    }

    private async Task RefreshAsync()
    {
        try
        {
            var token = await _tokenCache.GetJwtToken().ConfigureAwait(false);
            if (!string.IsNullOrEmpty(token?.EncodedToken))
            {
                Volatile.Write(ref _token, token);
                return;
            }
        }
        catch (Exception)
        {
            // Taken together with the empty answer below: try again after the back-off.
        }

        // Only a throw or an empty answer reaches this point. A failure at time t blocks new
        // fetches until t + 1 minute, and the old token stays in use meanwhile.
        lock (_refreshGate)
            _retryNotBefore = _clock.GetUtcNow() + RetryAfterFailure;
    }
}
