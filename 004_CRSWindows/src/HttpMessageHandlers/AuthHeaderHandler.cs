/*
 * Adds a bearer Authorization header to every request that passes through this handler. The token
 * comes from the injected cache just before the request is handed on to the inner handler.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;

namespace com.fennozo.CRS.Windows.HttpMessageHandlers
{
    public sealed class AuthHeaderHandler : DelegatingHandler
    {
        private readonly IBearerTokenCache authTokenStore;
        public AuthHeaderHandler(IBearerTokenCache authTokenStore)
        {
            this.authTokenStore = authTokenStore;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Each send awaits the cache again, so the request carries whatever token the cache
            // holds at that moment.
            var jwt = await authTokenStore.GetJwtToken();
            // Assigning the property replaces any Authorization value the caller had already set.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", jwt.EncodedToken);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
