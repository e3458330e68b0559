using System.Net;
using System.Net.Http;
using com.fennozo.CRS.Windows.Models.Exceptions;

namespace CRS.Tests.SharedGround;

public class CRSExceptionTests
{
    [Fact]
    public void ForHttpRequestException_CarriesTheErrorCodeAndTheHttpStatus()
    {
        var failure = new HttpRequestException("Response status code does not indicate success: 404 (Not Found).", null, HttpStatusCode.NotFound);

        // The HTTP status travels in a new HttpRequestException placed between the CRSException
        // and the original failure.
        var ex = CRSException.ForHttpRequestException(HttpStatusCode.NotFound, 45123, failure);

        Assert.Equal(45123, ex.ErrorCode);
        Assert.Equal(HttpStatusCode.NotFound, Assert.IsType<HttpRequestException>(ex.InnerException).StatusCode);
        Assert.Same(failure, ex.InnerException.InnerException);
        // Description keeps the original message, and Message carries the error code.
        Assert.Equal(failure.Message, ex.Description);
        Assert.Contains("45123", ex.Message);
    }
}
