/*
 * Posts a value as multipart form data. Reflection turns its single byte array property into a
 * file part and its other public properties into text fields. The client is created once per
 * instance with the same address, version and credentials as the JSON client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.ObneNex.Extensions;

namespace com.fennozo.ObneNex.Http
{
    internal class MultipartFormHttpClient : IHttpClient
    {
        private HttpClient _httpClient { get; }

        public MultipartFormHttpClient(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }

            _httpClient = httpClientFactory.CreateClientWithAuthAndProxy(baseAddress, apiVersion, userAuthentication);
        }

        public async Task<HttpResponseMessage> PostAsync<T>(string operation, T value)
        {
            var formData = GetMultipartFormDataContent(value);
            return await _httpClient.PostAsync(operation, formData);
        }

        public async Task<HttpResponseMessage> PostAsync<T>(string operation, T value, CancellationToken cancellationToken)
        {
            var formData = GetMultipartFormDataContent(value);
            return await _httpClient.PostAsync(operation, formData, cancellationToken);
        }

        private MultipartFormDataContent GetMultipartFormDataContent(object obj)
        {
            var mfdContent = new MultipartFormDataContent();
            // SingleOrDefault throws InvalidOperationException when the type has two byte array
            // properties, and a type with none throws below.
            var file = obj.GetType().GetProperties()
                .Where(x => x.PropertyType == typeof(byte[])).SingleOrDefault();

            if (file == null)
            {
                throw new Exception("No file found to post");
            }

            byte[] fileByte = null;
            if (file != null)
            {
                fileByte = (byte[])file.GetValue(obj, null);
                // The part is always named "file" and given a random file name, so the property's
                // own name is not sent.
                mfdContent.Add(new ByteArrayContent(fileByte, 0, fileByte.Length), "file", Path.GetRandomFileName());
            }
            // Each other property becomes a field keyed by its name, holding its ToString value.
            // Properties whose value is null, e.g. a null string or an empty nullable int, are
            // left out.
            foreach (var item in obj.GetType().GetProperties()
                .Where(x => x.PropertyType != typeof(byte[]))
                .Select(prop => new KeyValuePair<string, string>(prop.Name, prop.GetValue(obj, null)?.ToString()))
                .Where(x => x.Value != null)
            )
            {
                mfdContent.Add(new StringContent(item.Value), item.Key);
            }

            return mfdContent;
        }
    }
}
