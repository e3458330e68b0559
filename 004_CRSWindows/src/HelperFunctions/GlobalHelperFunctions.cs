using System;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    /// <summary>
    /// Base class for several helper function implementations, holds a reference to ILogger
    /// </summary>
    public class GlobalHelperFunctions : IGlobalHelperFunctions
    {
        /// <summary>The Logging instance for the app</summary>
        public ILogger ALogger { get; private set; }

        /// <summary>Consructor</summary>
        /// <param name="logger">A ILogger to initialize parameters with</param>
        public GlobalHelperFunctions(ILogger<IGlobalHelperFunctions> logger)
        {
            // ILogger<T> is covariant, so derived classes can pass their own ILogger<Derived>, and
            // the log category stays the derived type.
            ALogger = logger;
        }

        /// <summary>Logs an error code as part of an error message</summary>
        /// <param name="method">String with the method where te error occurred</param>
        /// <param name="error">An int with an error number (in CRSExceptions)</param>
        public void LogErrorCode(string method, int error)
        {
            // Only a warning: the error below is still logged, with the blank method name.
            if (string.IsNullOrWhiteSpace(method))
            {
                ALogger.LogWarning("method is not set. Difficult to determine what method caused the error. Error-code might help.");
            }

            ALogger.LogError("The app method {0} generated an error: {1}", method, error);
        }

        /// <summary>Logs an exception message and the inner exception (when availble)</summary>
        /// <param name="exception">A CRSException to log</param>
        public void LogException(Exception exception)
        {
            if (exception == null)
            {
                ALogger.LogWarning("exception is null, nothing to see here!");
                // No error entry is written for a null exception.
                return;
            }

            ALogger.LogError(exception.Message);

            // Only one level of inner exception is logged, and no stack traces.
            if (exception.InnerException != null)
            {
                ALogger.LogError(exception.InnerException.Message);
            }
        }
    }
}
