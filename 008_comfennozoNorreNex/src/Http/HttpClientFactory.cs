/*
 * Abstract factory that creates an IHttpClient bound to a given base address.
 */
namespace com.fennozo.NorreNex.Http
{
    internal abstract class HttpClientFactory
    {
        #region Internal Methods

        internal abstract IHttpClient Build(string baseAddress);

        #endregion Internal Methods
    }
}
