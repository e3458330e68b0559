using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models.Builders;
using com.fennozo.BriviDex.Models.VRSReply;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// The dispatch-centre results: the licence-plate requests the VRS shares with this device (vrsdatarequest), one
    /// <see cref="DCSelectionItem"/> per registration found.
    /// </summary>
    public class DCResults
    {
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IDataAccessServiceRouter _dataAccessService;

        /// <summary>
        /// Throws ArgumentNullException for any of the four dependencies that are stored.
        /// </summary>
        public DCResults(ICRSPreferenceService preferenceService, IActivationHelperFunctions activationHelperFunctions, IHttpClientFactory httpClientFactory,
            ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService, IDeviceHelperFunctions deviceHelperFunctions,
            IDataAccessServiceRouter dataAccessService)
        {
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
        }

        /// <summary>The number of results last shown.</summary>
        public static int TotalQtyDcResults { get; set; }

        /// <summary>When the results were last fetched.</summary>
        public static DateTime? LastRefreshTime { get; private set; }

        /// <summary>
        /// Loads the subscription first and turns a nonzero result into a CRSException before any
        /// request is made. Requests are fetched from yesterday at 00:00 onwards. A call at 14:00
        /// therefore covers the last 38 hours.
        /// </summary>
        public async Task<ObservableCollection<DCSelectionItem>> GetDcResults()
        {
            var preferences = _preferenceService.Load();
            var activation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, preferences);
            int result = await activation.LoadSubscriptionInfo();
            if (result != 0)
            {
                throw CRSException.Create(result);
            }

            var requestInfo = new VrsDataRequestInfoBuilder()
                .SetClientLicense(activation.SubscriptionInfo.DeviceID)
                .SetStartTime(DateTime.Today.AddDays(-1))
                .Build();

            IVrsDataReply reply;
            // The client is disposed right after the single call, and the reply is read only after
            // that.
            using (BriviDexClient client = new BriviDexClientBuilder()
                       .SetHttpClientFactory(_httpClientFactory)
                       .SetVRSServer(preferences.VrsServiceBaseAddress, "vrsclient", "VRS_PASSWORD_PLACEHOLDER")
                       .Build())
            {
                reply = await client.DispatchCentre.RetrieveOnlineVrsResultsAsync(requestInfo);
            }
            // Set only after the call returns. If it throws, the previous refresh time is kept.
            LastRefreshTime = DateTime.Now;

            var items = new ObservableCollection<DCSelectionItem>();
            var serializer = new XmlSerializer(typeof(LicensePlateReply));
            // A null reply or null result list gives an empty collection, not an error. Each
            // response is decoded and inflated, then deserialised as XML. A payload that cannot be
            // read throws and aborts the whole list.
            foreach (VrsData vrsData in reply?.Results ?? new Results<VrsData>())
            {
                var licensePlateReply = (LicensePlateReply)serializer.Deserialize(new StringReader(Utils.DecodeAndDeflate(vrsData.VrsResponse)));
                foreach (VehicleResult vehicleResult in licensePlateReply.LicensePlateInfo?.Results ?? new Results<VehicleResult>())
                {
                    // Looks up all CRS records of one registration at the same time. The item
                    // counts as included only if every lookup returns a vehicle authorised for the
                    // rescue sheet. A null vehicle makes it false, and a registration with no CRS
                    // results counts as included.
                    var vehicles = await Task.WhenAll(vehicleResult.CRSResults.Select(crsResult => _dataAccessService.GetVehicleByCrsId(crsResult.RecId)));
                    items.Add(new DCSelectionItem
                    {
                        ItemObject = vehicleResult,
                        ItemDescription = vehicleResult.RegistrationDescription,
                        DCGroup = vrsData.RequestDate,
                        RegNr = licensePlateReply.LicensePlateInfo.VehicleRegistration,
                        FuelType = VRSFunctions.GetFuelType(vehicleResult.ResultInfoTable),
                        WeightInKg = vehicleResult.VehicleProperties?.WeightInKg,
                        IsIncludedInLicense = vehicles.All(vehicle => vehicle?.IsAuthorizedForRescueSheet is true),
                    });
                }
            }

            return items;
        }
    }
}
