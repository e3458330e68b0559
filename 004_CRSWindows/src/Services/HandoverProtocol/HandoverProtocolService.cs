/*
 * Keeps a local, observable list of handover form definitions in step with the server and forwards
 * submissions and status queries to the API client. The constructor fills Forms from a JSON file
 * in the device data folder. SyncForms reconciles Forms against the server in place and then
 * rewrites that file. Each server call first reloads the active subscription, so the license code
 * it sends is current. The same serializer settings write and read the file, so stored subtypes
 * round-trip.
 */
using DynamicData;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Services.FileSystem;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.HandoverProtocol
{
    public class HandoverProtocolService : IHandoverProtocolService
    {
        private readonly IHandoverProtocolApiClient _handoverProtocolApiClient;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IFileSystemService _fileSystemService;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;

        private readonly string _formStorageFileName = "handoverdata";
        /// <summary>
        /// Field initializers run before the constructor body, so these settings and Forms are
        /// ready when the constructor reads the file.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new()
        {
            TypeNameHandling = TypeNameHandling.Objects,
            SerializationBinder = new HandoverFormSerializationBinder()
        };

        public ObservableCollection<FormRootNode> Forms { get; private set; } = new();

        public HandoverProtocolService(IHandoverProtocolApiClient handoverProtocolApiClient,
            IActivationHelperFunctions activationHelperFunctions, IFileSystemService fileSystemService,
            IDeviceHelperFunctions deviceHelperFunctions)
        {
            _handoverProtocolApiClient = handoverProtocolApiClient;
            _activationHelperFunctions = activationHelperFunctions;
            _fileSystemService = fileSystemService;
            _deviceHelperFunctions = deviceHelperFunctions;

            // The boolean result is ignored: a missing, empty or unreadable file just leaves Forms
            // empty.
            ReadFormsFromFileSystem();
        }

        public async Task SyncForms()
        {
            await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

            var webForms =
                await _handoverProtocolApiClient.GetForms(_activationHelperFunctions.Activation.SubscriptionInfo
                    .LicenseCode);

            // Reconciles by Id in place instead of replacing the collection, so existing positions
            // are kept and observers see individual changes. Example: with Forms A,B,C and server
            // B,D, A is removed and the index steps back so B is not skipped. B is then swapped
            // for the server copy and C is removed, leaving B, and D is appended below.
            for (int existingFormIndex = 0; existingFormIndex < Forms.Count; existingFormIndex++)
            {
                var existingForm = Forms[existingFormIndex];

                // SingleOrDefault throws if the server sends two forms with the same Id.
                var matchingWebForm = webForms.SingleOrDefault(f => f.Id == existingForm.Id);
                if (matchingWebForm == null)
                {
                    Forms.RemoveAt(existingFormIndex);
                    existingFormIndex--;
                }
                else
                {
                    Forms[existingFormIndex] = matchingWebForm;
                }
            }

            // The entries placed above are the very objects from webForms, so Except, comparing
            // with FormRootNode's equality, leaves only server forms not yet in Forms.
            var newForms = webForms.Except(Forms);
            foreach (var form in newForms)
            {
                Forms.Add(form);
            }
            
            StoreFormsOnFileSystem();
        }

        public async Task SubmitForm(FormRootNode form, IEnumerable<RecipientSubmitModel> recipients, string notes,
            IEnumerable<byte[]> pictures)
        {
            await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

            var licenseCode = _activationHelperFunctions.Activation.SubscriptionInfo.LicenseCode;

            await _handoverProtocolApiClient.SubmitForm(licenseCode, form, recipients, notes, pictures);
        }

        public async Task<IEnumerable<HandoverStatus>> GetSubmittedHandoverStatuses()
        {
            await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

            var licenseCode = _activationHelperFunctions.Activation.SubscriptionInfo.LicenseCode;

            return await _handoverProtocolApiClient.GetSubmittedHandoverStatuses(licenseCode);
        }

        private void StoreFormsOnFileSystem()
        {
            var appDataDirectory = _deviceHelperFunctions.GetDataFolderPath();

            var filePath = $"{appDataDirectory}/{_formStorageFileName}";

            _fileSystemService.SerializeToFile(filePath, Forms.AsEnumerable(), _jsonSerializerSettings);
        }
        
        private bool ReadFormsFromFileSystem()
        {
            var formDataFile = $"{_deviceHelperFunctions.GetDataFolderPath()}/{_formStorageFileName}";
            if (!_fileSystemService.FileExists(formDataFile))
            {
                return false;
            }

            try
            {
                // Only JsonException is handled: the damaged file is deleted so it isn't read
                // again, while other failures propagate out of the constructor.
                var formData =
                    _fileSystemService.DeserializeFromFile<IEnumerable<FormRootNode>>(formDataFile, _jsonSerializerSettings);

                if (formData == null || !formData.Any())
                {
                    return false;
                }
                
                if (Forms.Any()) Forms.Clear();
                Forms.AddRange(formData);
            }
            catch (JsonException)
            {
                _fileSystemService.DeleteFile(formDataFile);
                return false;
            }

            return true;
        }
    }
}
