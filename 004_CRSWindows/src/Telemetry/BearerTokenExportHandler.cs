namespace com.fennozo.CRS.Windows.Telemetry
{
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading;
  using System.Threading.Tasks;

  // Stamps the bearer token on every request the exporter sends, read at the
  // moment of the send so a refreshed token is picked up by the next push.
  //
  // A missing token is not sent as an invalid one. Where there is no token to
  // send, the request is not sent and is answered by a synthetic 401.
  internal sealed class BearerTokenExportHandler : DelegatingHandler
  {
    private readonly ExportBearerToken _token;

    public BearerTokenExportHandler(ExportBearerToken token)
    {
      _token = token;
    }

    protected override Task<HttpResponseMessage> SendAsync(
      HttpRequestMessage request,
      CancellationToken cancellationToken)
    {
      if(!Authorize(request))
      {
        return Task.FromResult(Skipped(request));
      }
      return base.SendAsync(request, cancellationToken);
    }

    /// <summary>
    /// The synchronous path needs the same check, or a synchronous send would go out without the
    /// token test.
    /// </summary>
    protected override HttpResponseMessage Send(
      HttpRequestMessage request,
      CancellationToken cancellationToken)
    {
      if(!Authorize(request))
      {
        return Skipped(request);
      }
      return base.Send(request, cancellationToken);
    }

    private bool Authorize(HttpRequestMessage request)
    {
      string? token = _token.Current;
      if(token is null)
      {
        return false;
      }
      // Replaces any Authorization header already on the request, so a resent request carries the
      // current token, not an old one.
      request.Headers.Authorization =
        new AuthenticationHeaderValue("Bearer", token);
      return true;
    }

    /// <summary>
    /// Built here without reaching the inner handler; RequestMessage is set so the caller can match
    /// the response to its request.
    /// </summary>
    private static HttpResponseMessage Skipped(HttpRequestMessage request)
    {
      return new HttpResponseMessage(HttpStatusCode.Unauthorized)
      {
        RequestMessage = request
      };
    }
  }
}
