/*
 * Builds a DefaultHttpClient from a remote server's address and authentication, combined with the
 * proxy settings inherited from the generic builder base.
 */
namespace com.fennozo.NorreNex.Http
{
	internal class ExtranetServiceClientHttpBuilder: HttpClientBuilder<DefaultHttpClient, ExtranetServiceClientHttpBuilder>
	{
		private IRemoteServer _baseServer;
		public ExtranetServiceClientHttpBuilder()
		{ 
			

		}
		internal ExtranetServiceClientHttpBuilder SetBaseServer(IRemoteServer baseServer)
		{
			_baseServer = baseServer;
			return this;

		}

		/// <summary>
		/// Build dereferences _baseServer, so calling it before SetBaseServer throws a
		/// NullReferenceException.
		/// </summary>
		internal override DefaultHttpClient Build()
		{
			return new DefaultHttpClient(_baseServer.Address, _baseServer.Authentication, _bypassSystemProxy, _proxyServer);
		}
	}
}
