/*
 * Sends an image to a remote OCR service and returns the VIN results it reports. GetVinResults
 * reads the whole image stream into bytes and encodes them as Base64. It packs them into one
 * request with the device ID of the active subscription and the user's language preference. The
 * subscription info is loaded before the request is built, because the device ID is read from it.
 */
namespace com.fennozo.CRS.Windows.Services.AzureComputerVision;

using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSGlobals;
using com.fennozo.CRS.Windows.Models;
using System.IO;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using com.fennozo.ObneNex.Http;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRS.Windows.Models.Preferences;
using System.Net.Http;
using CRSAppConfiguration;
using com.fennozo.ObneNex;

/// <summary>
/// Business service for handling the vin OCR service.
/// </summary>
public class VinOcrBusinessService : IVinOcrBusinessService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IUserAuthentication _userAuthentication;

    /// <summary>
    /// Vin OCR business service
    /// </summary>
    /// <param name="httpClientFactory">HTTP Client Factory</param>
    /// <param name="activationHelperFunctions">Activation Helper Functions</param>
    /// <param name="preferenceService">Preference Service</param>
    public VinOcrBusinessService(IHttpClientFactory httpClientFactory, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        // The authentication is built here rather than injected, so every OCR client created in
        // GetVinResults sends the same fixed user name and credentials.
        _userAuthentication = new BasicUserAuthentication("configapi", "<ocr-service-password>");
    }

    /// <summary>
    /// Copies from the stream's current position to its end, so a stream already read to the end
    /// gives an empty array; the input stream is neither rewound nor disposed here.
    /// </summary>
    public static byte[] StreamToByteArray(Stream input)
    {
        using MemoryStream ms = new MemoryStream();
        input.CopyTo(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Get the found VIN results from an image.
    /// </summary>
    /// <param name="image">Image stream.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>VIN OCR results.</returns>
    public async Task<List<VinOcrResult>> GetVinResults(Stream image, CancellationToken cancellationToken = default)
    {
        // A new client is built on each call from the configured base address, with the service
        // path and API version "v1" appended.
        OCRServiceClient ocrClient = new OCRServiceClient(_httpClientFactory, AppConfiguration.Instance.OcrServiceBaseAddress + "/CRSOCRService/api/", "v1", _userAuthentication);

        // Must run before the request is built, because the device ID used as IDCode is read from
        // the subscription info this loads.
        await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

        // The language preference is sent as the integer value of its enum member.
        CRSPreferences preferences = _preferenceService.Load();

        byte[] bytes = StreamToByteArray(image);
        VinOcrRequestUploadData requestData = new()
        {
            ImageBytes = Convert.ToBase64String(bytes),
            IDCode = _activationHelperFunctions.Activation.SubscriptionInfo.DeviceID,
            Locale = (int)preferences.CRS_Language
        };

        // The cancellation token reaches only this call, so loading the subscription and copying
        // the image cannot be cancelled.
        return await ocrClient.Numberplate.RetrieveVinOcrAsync(requestData, cancellationToken);
    }
}
