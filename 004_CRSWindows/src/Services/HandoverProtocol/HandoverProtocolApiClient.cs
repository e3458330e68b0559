/*
 * Wraps the handover protocol HTTP service: it fetches form definitions and submitted statuses by
 * license code and posts a filled-in form. Each call resolves a relative path against the base
 * address set in the constructor and throws on a non-success status. JSON goes through Newtonsoft
 * with the same form serialization binder, so form node subtypes are handled the same way in both
 * directions.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRSAppConfiguration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.HandoverProtocol
{
    public class HandoverProtocolApiClient : IHandoverProtocolApiClient
    {
        private readonly HttpClient _httpClient;

        public HandoverProtocolApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // HttpClient refuses BaseAddress changes once it has sent a request, so the client
            // passed in must not have been used yet. The relative paths below resolve against this
            // address.
            _httpClient.BaseAddress = new Uri(AppConfiguration.Instance.HandoverProtocolServiceBaseAddress);
        }

        public async Task<IEnumerable<FormRootNode>> GetForms(string licenseCode)
        {
            var response = await _httpClient.GetAsync($"GetHandoverForms/{licenseCode}");

            response.EnsureSuccessStatusCode();

            string jsonBody = await response.Content.ReadAsStringAsync();

            // Type names are handled for arrays and resolved through the binder. A body of literal
            // JSON null deserializes to null, and the return line turns that into an exception
            // carrying the raw body.
            IEnumerable<FormRootNode>?
                forms =
                    JsonConvert.DeserializeObject<IEnumerable<FormRootNode>>(jsonBody,
                        new JsonSerializerSettings()
                        {
                            TypeNameHandling = TypeNameHandling.Arrays,
                            SerializationBinder = new HandoverFormSerializationBinder()
                        });

            return forms ?? throw new Exception($"Invalid response body received: {jsonBody}");
        }

        public async Task SubmitForm(string licenseCode, FormRootNode form,
            IEnumerable<RecipientSubmitModel> recipients, string notes, IEnumerable<byte[]> pictures)
        {
            // TypeNameHandling.Objects writes a $type on every object, through the binder, so the
            // receiver can tell form node subtypes apart. The Select runs lazily inside this call,
            // so each picture is encoded to Base64 as the array is written.
            var jsonBody = JsonConvert.SerializeObject(
                new FormSubmitModel
                {
                    Form = form, Recipients = recipients, Notes = notes, LicenseCode = licenseCode,
                    ImagesInBase64 = pictures.Select(bytes => Convert.ToBase64String(bytes))
                },
                new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    SerializationBinder = new HandoverFormSerializationBinder()
                });

            var response = await _httpClient.PostAsync("SubmitHandoverForm", new StringContent(jsonBody));

            response.EnsureSuccessStatusCode();
        }

        public async Task<IEnumerable<HandoverStatus>> GetSubmittedHandoverStatuses(string licenseCode)
        {
            var response = await _httpClient.GetAsync($"GetSubmittedHandoverForms/{licenseCode}");

            response.EnsureSuccessStatusCode();

            string jsonBody = await response.Content.ReadAsStringAsync();

            IEnumerable<HandoverStatus>?
                handoverStatuses =
                    JsonConvert.DeserializeObject<IEnumerable<HandoverStatus>>(jsonBody,
                        new JsonSerializerSettings()
                        {
                            TypeNameHandling = TypeNameHandling.Arrays,
                            SerializationBinder = new HandoverFormSerializationBinder()
                        });

            return handoverStatuses ?? throw new Exception($"Invalid response body received: {jsonBody}");
        }
    }
}
