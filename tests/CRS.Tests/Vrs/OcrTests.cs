using System.IO;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.AzureComputerVision;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRSSubscription;
using com.fennozo.ObneNex;
using com.fennozo.ObneNex.Api.Exceptions;
using com.fennozo.ObneNex.Http;
using CRS.Tests.Support;
using ZXing;
using ZXing.Common;

namespace CRS.Tests.Vrs;

/// <summary>
/// The camera picture of a plate or VIN to the OCR service (the stand-in reads the codes in the picture), through the
/// program's OCR client as OCRViewModel and VinOcrBusinessService call it.
/// </summary>
public class OcrTests
{
    private static OCRServiceClient Client()
        => new(VrsSetup.HttpClientFactory, StubServer.Url("ocr") + "/CRSOCRService/api/", "v1", new BasicUserAuthentication("configapi", "<ocr-service-password>"));

    /// <summary>
    /// The picture travels as base64 text. CountryState is empty rather than null.
    /// </summary>
    private static NumberplateRequestEncodedData Request(CRSCountry country, byte[] picture)
        => new() { Country = (int)country, IDCode = "TEST-DEVICE", ImageBytes = Convert.ToBase64String(picture), Locale = (int)CRSLocale.LOCALE_ENU, CountryState = string.Empty };

    /// <summary>A picture (32-bit BMP, as the VIN scanner sends) of a QR code holding <paramref name="text"/>.</summary>
    private static byte[] Picture(string text)
    {
        // This renders a 240×240 QR code with a 2-module margin as 4 bytes per pixel, which is
        // 230400 bytes.
        var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240, Margin = 2 } }.Write(text);
        using var bmp = new MemoryStream();
        using var writer = new BinaryWriter(bmp);
        // This is the "BM" signature, written little-endian.
        writer.Write((ushort)0x4D42);
        // The file size is the 54 header bytes plus the pixels: 54 + 230400 = 230454.
        writer.Write(54 + pixels.Pixels.Length);
        // The two reserved fields are zero.
        writer.Write(0);
        // Pixels start at byte 54, after the 14-byte file header and the 40-byte info header.
        writer.Write(54);
        // This is the size of the BITMAPINFOHEADER.
        writer.Write(40);
        writer.Write(pixels.Width);
        // A negative height stores rows top-down, the order the pixel data is in.
        writer.Write(-pixels.Height);
        writer.Write((ushort)1);
        // At 32 bits per pixel every row is a multiple of 4 bytes, so no row padding is needed.
        writer.Write((ushort)32);
        // Compression (none), image size, resolutions and colour counts are six zero ints.
        writer.Write(new byte[24]);
        writer.Write(pixels.Pixels);
        // This puts every written byte in the stream before it is copied out.
        writer.Flush();
        return bmp.ToArray();
    }

    [Fact]
    public async Task RecognisePlate_APictureOfAPlate_GivesThePlateAsItsBestMatch()
    {
        NumberplateOCRResultViewModel result = await Client().Numberplate.RetrieveAsync(Request(CRSCountry.Netherlands, Picture("AB-123-C")));

        // The best match comes back without hyphens.
        Assert.Equal("AB123C", result.TakeBestMatch().RegistrationMatch);
    }

    [Fact]
    public async Task RecogniseAustrianPlate_GivesTheDistrictCodeAndNumber()
    {
        NumberplateAustriaOCRResultViewModel result = await Client().Numberplate.RetrieveAustriaOCRAsync(Request(CRSCountry.Austria, Picture("W 12345A")));

        // The Austrian plate comes back as the district and the number, split at the space.
        NumberplateAustria plate = Assert.Single(result.TakeBestMatch().NumberplateMatches);
        Assert.Equal(("W", "12345A"), (plate.Region, plate.Registration));
    }

    private static VinOcrBusinessService VinService()
    {
        // This sets the process-wide OCR address the VIN service reads.
        AppConfiguration.Instance.OcrServiceBaseAddress = StubServer.Url("ocr");
        // Only DeviceID is set on the subscription; both constructor arguments are null.
        IActivation activation = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? new CRSSubscriptionInfo(null, null) { DeviceID = "TEST-DEVICE" } : null);
        return new VinOcrBusinessService(VrsSetup.HttpClientFactory,
            Fake<IActivationHelperFunctions>.Create((method, _) => method.Name == "get_Activation" ? activation : null),
            Fake<ICRSPreferenceService>.Create((method, _) => method.Name == nameof(ICRSPreferenceService.Load) ? new CRSPreferences() : null));
    }

    [Fact]
    public async Task GetVinResults_APictureOfAVin_GivesTheVin()
    {
        var vins = await VinService().GetVinResults(new MemoryStream(Picture("WVWZZZCDZMW000001")));

        Assert.Equal("WVWZZZCDZMW000001", Assert.Single(vins).Vin);
    }

    [Fact]
    public async Task GetVinResults_NoImage_IsABadRequestWithTheServicesMessage()
    {
        // These are text bytes, not an image. The service's own message comes through in the
        // exception.
        var error = await Assert.ThrowsAsync<BadRequestException>(() => VinService().GetVinResults(new MemoryStream("not a picture"u8.ToArray())));

        Assert.Equal("The request holds no readable image.", error.Message);
    }
}
