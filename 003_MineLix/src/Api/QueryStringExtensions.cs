/*
 * Appends one query parameter to a path being built.
 */
using System;
using System.Linq;
using System.Text;

namespace com.fennozo.MineLix.Api
{
    static class QueryStringExtensions
    {
        static public string AddQueryParam(this StringBuilder original, string name, object value)
        {
            // The separator is "?" for the first parameter and "&" once the builder already
            // contains "?". Only the value is URI-escaped, with null sent as empty.
            original.Append(original.ToString().Contains("?") ? "&" : "?");
            original.Append($"{name}={Uri.EscapeDataString(value?.ToString() ?? string.Empty)}");
            return original.ToString();
        }
    }
}
