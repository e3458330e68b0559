using System;

namespace com.fennozo.BriviDex.Api.Exceptions
{
	/// <summary>
	/// Represents errors that occur during a have met a 401 code from requesting a Vehicle Registration.
	/// </summary>
	public class VehicleRegistrationServiceAuthorisationException : VehicleRegistrationServiceException
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="VehicleRegistrationServiceAuthorisationException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		public VehicleRegistrationServiceAuthorisationException(string message) 
            : base(message) => HttpStatusCode = (int)System.Net.HttpStatusCode.Unauthorized;

		/// <summary>
		/// Initializes a new instance of the <see cref="VehicleRegistrationServiceAuthorisationException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
		public VehicleRegistrationServiceAuthorisationException(string message, Exception innerException)
            : base(message, innerException) => HttpStatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
	}
	/// <summary>
	/// Represents errors that occur during a 400 error or an "Error in content of request message". 
	/// </summary>
	public class VehicleRegistrationServiceBadRequestException : VehicleRegistrationServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleRegistrationServiceBadRequestException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public VehicleRegistrationServiceBadRequestException(string message) 
            : base(message) => HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleRegistrationServiceBadRequestException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public VehicleRegistrationServiceBadRequestException(string message, Exception innerException)
            : base(message, innerException) => HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
	}

	/// <summary>
	/// Represents errors that occur during a VehicleRegistrationAPI Client.
	/// </summary>
	public class VehicleRegistrationServiceException : Exception
	{
		/// <summary>
		/// Gets the HTTP status code from the response message, if any.
		/// </summary>
		public int? HttpStatusCode { get; internal set; }

		/// <summary>
		/// Gets the URL of the complete resource that returned the response, if any.
		/// </summary>
		public string RequestUrl { get; internal set; }

		/// <summary>
		/// Gets the response content, if any.
		/// </summary>
		public string ResponseContent { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="VehicleRegistrationServiceException"/> class.
		/// </summary>
		public VehicleRegistrationServiceException()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="VehicleRegistrationServiceException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		public VehicleRegistrationServiceException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="VehicleRegistrationServiceException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
		public VehicleRegistrationServiceException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		/// <summary>
		/// Builds a status-specific exception. T must have a public (string, Exception)
		/// constructor, because it is created by reflection with exactly those two arguments;
		/// otherwise Activator throws MissingMethodException.
		/// </summary>
		internal static VehicleRegistrationServiceException Create<T>(string message, string requestUrl, string responseContent, string detailedInformation = null, int? httpStatusCode = null) where T : VehicleRegistrationServiceException
		{
			// Stays null when there is no detail text, so the exception then has no inner
			// exception.
			Exception innerException = null;

			// Blank or whitespace-only detail text counts as absent.
			if (!string.IsNullOrWhiteSpace(detailedInformation))
				innerException = new Exception(detailedInformation);

			// A null innerException still binds here, since each subclass has only one
			// two-argument constructor.
			var exception = (T)Activator.CreateInstance(typeof(T), new object[] { message, innerException });
			// An explicit code wins. Otherwise the code set by the subclass constructor is kept,
			// e.g. 403 for VehicleRegistrationServiceNotAuthorisedException. The base type sets
			// none, so it stays null.
			exception.HttpStatusCode = httpStatusCode ?? exception.HttpStatusCode;
			exception.RequestUrl = requestUrl;
			exception.ResponseContent = responseContent;

			return exception;
		}
    }

    //
    // Summary:
    //     Represents errors that occur during a 500 error from requesting a Vehicle Registration.
    public class VehicleRegistrationServiceInternalServerException : VehicleRegistrationServiceException
    {
        //
        // Summary:
        //     Initializes a new instance of the VehicleRegistrationServiceInternalServerException class.
        //
        // Parameters:
        //   message:
        //     The error message that explains the reason for the exception.
        public VehicleRegistrationServiceInternalServerException(string message) : base(message)
        {
            // Both constructors set the code, so it is 500 whichever one is used, including
            // through Create.
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }
        //
        // Summary:
        //     Initializes a new instance of the VehicleRegistrationServiceInternalServerException class.
        //
        // Parameters:
        //   message:
        //     The error message that explains the reason for the exception.
        //
        //   innerException:
        //     The exception that is the cause of the current exception. If the innerException
        //     parameter is not null, the current exception is raised in a catch block that handles
        //     the inner exception.
        public VehicleRegistrationServiceInternalServerException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }
    }
    //
    // Summary:
    //     Represents errors that occur during a 403 error from requesting a Vehicle Registration.
    public class VehicleRegistrationServiceNotAuthorisedException : VehicleRegistrationServiceException
    {
        //
        // Summary:
        //     Initializes a new instance of the VehicleRegistrationServiceNotAuthorisedException class.
        //
        // Parameters:
        //   message:
        //     The error message that explains the reason for the exception.
        public VehicleRegistrationServiceNotAuthorisedException(string message) : base(message)
        {
            // This type carries 403. The 401 case is
            // VehicleRegistrationServiceAuthorisationException.
            HttpStatusCode = (int)System.Net.HttpStatusCode.Forbidden;
        }
        //
        // Summary:
        //     Initializes a new instance of the VehicleRegistrationServiceNotAuthorisedException class.
        //
        // Parameters:
        //   message:
        //     The error message that explains the reason for the exception.
        //
        //   innerException:
        //     The exception that is the cause of the current exception. If the innerException
        //     parameter is not null, the current exception is raised in a catch block that handles
        //     the inner exception.
        public VehicleRegistrationServiceNotAuthorisedException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.Forbidden;
        }
    }
}
