/*
 * Adds a User-Agent product token with the application assembly's version and an Accept-Language
 * tag taken from the user's preferred culture. It then passes each request on down the handler
 * chain.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.Services;

namespace com.fennozo.CRS.Windows.HttpMessageHandlers
{
    public sealed class DefaultHeadersHandler : DelegatingHandler
    {
        /// <summary>
        /// The version is read once, in the static initializer, and shared by all instances.
        /// </summary>
        static readonly Version appVersion = typeof(App).Assembly.GetName().Version;
        ICRSPreferenceService als;

        public DefaultHeadersHandler(ICRSPreferenceService preferenceService)
        {
            als = preferenceService;
        }
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.UserAgent.Add(new ProductInfoHeaderValue("CrsWindows", appVersion.ToString()));
            // Only the two-letter language name is sent, so a culture of de-AT yields just de. The
            // preference is read again on every request.
            request.Headers.AcceptLanguage.ParseAdd(new(als.CRSPreferences.CultureInfo.TwoLetterISOLanguageName));

            return base.SendAsync(request, cancellationToken);
        }
    }
}
