/*
 * Exception for HTTP 500 replies: both constructors set HttpStatusCode to 500, and
 * ServiceException.Create keeps that unless given another code.
 */
namespace com.fennozo.NorreNex.Api.Exceptions
{
	public class InternalServerException : ServiceException
	{
		public InternalServerException(string message) : base(message)
		{
			this.HttpStatusCode = 500;
		}

		public InternalServerException(string message, System.Exception innerException) : base(message, innerException)
		{
			this.HttpStatusCode = 500;
		}
	}
}
