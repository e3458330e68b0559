/*
 * Turns the public properties of a filter object into a query string appended to a relative path,
 * so the filter's fields become request parameters.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace com.fennozo.CallaLin.Api
{
    static class PathBuilder
    {
        public static string BuildPath(string baseAddress, RequestOptions requestOptions)
        {
            // The path always ends with '/' before any query, e.g.
            // 'Config/LatestAvailableCRSConfig' becomes 'Config/LatestAvailableCRSConfig/'.
            StringBuilder requestPath = new StringBuilder(baseAddress);
            if (!requestPath.ToString().EndsWith("/"))
            {
                requestPath.Append("/");
            }
            if (requestOptions?.CustomData != null)
            {
                var queryParams = requestOptions.CustomData.GetType().GetProperties();
                foreach (var queryParam in queryParams)
                {
                    // Parameter names are the lower-cased property names, e.g. a property FooBar
                    // is sent as 'foobar='.
                    string name = queryParam.Name.ToLower();

                    var propAttributes = queryParam.GetCustomAttributes(false);
                    if (propAttributes != null && propAttributes.Length > 0)
                    {
                        // Properties marked JsonIgnore are left out of the query.
                        if (propAttributes.SingleOrDefault(a => a.GetType() == typeof(JsonIgnoreAttribute)) != null)
                        {
                            continue;
                        }
                    }

                    var value = queryParam.GetValue(requestOptions.CustomData);
                    if (value != null)
                    {
                        // Null values and int zeros are skipped, so an unset int filter is not
                        // sent; false or a long 0 still are.
                        if (value is int && (int)value == 0)
                        {
                            continue;
                        }
                        requestPath.AddQueryParam(name, value);
                    }
                }
            }
            return requestPath.ToString();
        }
    }
}
