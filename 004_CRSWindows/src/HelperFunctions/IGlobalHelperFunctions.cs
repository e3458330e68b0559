/*
 * Logging members shared by each helper interface that extends this one; the logger it exposes may
 * be null.
 */
using Microsoft.Extensions.Logging;
using System;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IGlobalHelperFunctions
    {
        ILogger? ALogger { get; }

        void LogErrorCode(string method, int error);

        void LogException(Exception ex);
    }
}
