/*
 * Turns a relative endpoint plus an optional filter object into a request path with a query
 * string. Each public property of the filter is read by reflection and becomes a lower-cased
 * parameter.
 */
using System;
using System.Text;
using System.Linq;
using Newtonsoft.Json;

namespace com.fennozo.MineLix.Api
{
    static class PathBuilder
    {
        static public string BuildPath(string baseAddress, RequestOptions requestOptions)
        {
            StringBuilder path = new StringBuilder(baseAddress);

            // A slash is always appended when missing, even before the query. For example,
            // "Update/AvailableUpdates" becomes "Update/AvailableUpdates/".
            if (!path.ToString().EndsWith("/"))
                path.Append("/");

            if (requestOptions?.CustomData != null)
            {
                foreach (var property in requestOptions.CustomData.GetType().GetProperties())
                {
                    string propertyName= property.Name.ToLower();

                    var customAttributes = property.GetCustomAttributes(false);

                    if (customAttributes != null && customAttributes.Length > 0)
                    {
                        // Properties marked JsonIgnore are left out of the query.
                        var customAttribute = customAttributes.SingleOrDefault(a => a.GetType() == typeof(JsonIgnoreAttribute));

                        if (customAttribute != null)
                            continue;
                    }

                    var propertyValue = property.GetValue( requestOptions.CustomData);

                    // A boxed int of zero is skipped and null is skipped; every other value,
                    // including false or an empty string, is added. For example, {VehicleId=0,
                    // Market="EU"} gives "/?market=EU".
                    if (propertyValue != null && propertyValue is int)
                    {
                        if ((int)propertyValue != 0)
                            path.AddQueryParam(propertyName, propertyValue);
                    }
                    else if (propertyValue != null)
                        path.AddQueryParam(propertyName, propertyValue);
                }
            }

            return path.ToString();
        }
    }
}
