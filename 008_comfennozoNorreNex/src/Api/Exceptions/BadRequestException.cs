/*
 * Exception for HTTP 400 replies: both constructors set HttpStatusCode to 400, and
 * ServiceException.Create keeps that unless given another code.
 */
namespace com.fennozo.NorreNex.Api.Exceptions
{
	public class BadRequestException : ServiceException
	{
		public BadRequestException(string message) : base(message)
		{
			this.HttpStatusCode = 400;
		}

		public BadRequestException(string message, System.Exception innerException) : base(message, innerException)
		{
			this.HttpStatusCode = 400;
		}
	}
}
