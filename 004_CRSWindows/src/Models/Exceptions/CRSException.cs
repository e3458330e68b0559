using System;
using System.Net;
using CRS.Fennozo.Resources.Windows;

namespace com.fennozo.CRS.Windows.Models.Exceptions
{
	/// <summary>
	/// Exception of the CRS program: an error code, a description shown to the user and optional additional information.
	/// </summary>
	public class CRSException : Exception
	{
		/// <summary>
		/// Only a default code is defined here. Other codes are passed as plain ints.
		/// </summary>
		public enum Errors
		{
			DEFAULT_ERROR = 0
		}

		public int ErrorCode { get; }

		public string Description { get; }

		public string AdditionalInformation { get; set; }

		/// <summary>
		/// The base Message only ever carries the localised text with the code, for example ending
		/// "42.". The text for the user goes in Description.
		/// </summary>
		public CRSException(int errorCode, string description)
			: base($"{Resource.AN_ERROR_OCCURRED} {Resource.THE_ERROR_CODE_IS} {errorCode}.")
		{
			ErrorCode = errorCode;
			Description = description;
		}

		public CRSException(int errorCode, Exception innerException)
			: base($"{Resource.AN_ERROR_OCCURRED} {Resource.THE_ERROR_CODE_IS} {errorCode}.", innerException)
		{
			ErrorCode = errorCode;
			// Takes the message of the innermost exception. It is null when no inner exception is
			// given.
			Description = innerException?.GetBaseException().Message;
		}

		public CRSException(int errorCode, string description, Exception innerException)
			: base($"{Resource.AN_ERROR_OCCURRED} {Resource.THE_ERROR_CODE_IS} {errorCode}.", innerException)
		{
			ErrorCode = errorCode;
			Description = description;
		}

		/// <summary>
		/// The cast selects the string overload. A bare null would be ambiguous between the string
		/// and Exception constructors.
		/// </summary>
		public static CRSException Create(int exceptionCode) => new CRSException(exceptionCode, (string)null);

		public static CRSException Create(int exceptionCode, string description) => new CRSException(exceptionCode, description);

		public static CRSException Create(int exceptionCode, Exception innerException) => new CRSException(exceptionCode, innerException);

		public static CRSException Create(int exceptionCode, string description, Exception innerException)
			=> new CRSException(exceptionCode, description, innerException);

		/// <summary>
		/// Description comes from the innermost exception under innerException.
		/// AdditionalInformation reads, for example, "HTTP 404 (NotFound)".
		/// </summary>
		public static CRSException ForHttpRequestException(HttpStatusCode httpStatusCode, int exceptionCode, Exception innerException)
			=> new CRSException(exceptionCode, new System.Net.Http.HttpRequestException(innerException?.Message, innerException, httpStatusCode))
			{
				AdditionalInformation = $"HTTP {(int)httpStatusCode} ({httpStatusCode})"
			};
	}
}
