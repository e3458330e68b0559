/*
 * Factory that creates the basic DefaultHttpClient, with no scheme, proxy or credential setup.
 */
namespace com.fennozo.NorreNex.Http
{
    internal class DefaultHttpClientFactory : HttpClientFactory
    {
        #region Internal Methods

        internal override IHttpClient Build(string baseAddress)
        {
            return new DefaultHttpClient(baseAddress);
        }

        #endregion Internal Methods
    }
}
