// Stand-in for the OCR service: plates and VINs read from the barcode or QR text in the picture sent.
using System.Text.Json;
using System.Text.RegularExpressions;
using StbImageSharp;
using ZXing;

namespace CrsServices.Hosts;

/// <summary>
/// The OCR service, at the paths the ObneNex client calls (OCRServiceClient, base address {ocr}/CRSOCRService/api/):
/// POST .../Numberplate/RecogniseBytes, .../NumberplateAustria/RecogniseBytes and .../Vin/Recognise with a JSON
/// NumberplateRequest*Data / VinOcrRequestUploadData whose picture (PNG, BMP or JPEG) is base64-coded in ImageBytes
/// (or File). The matches are read from the picture: the text of each barcode or QR code that ZXing finds in it,
/// answered as { "data": ... } (the client's DataApiResponse). A picture with nothing readable gives no match; a
/// request without a picture, or with one that is not an image, is answered with 400, its error in the same envelope.
/// </summary>
public static class OcrHost
{
    private static readonly Regex VinPattern = new("^[A-HJ-NPR-Z0-9]{17}$");
    private static readonly Regex AustrianPlate = new(@"^(?<region>[A-Z]{1,2})[\s\-_/\\*]+(?<code>[A-Z0-9]{2,6})$");

    public static void MapOcrHost(this WebApplication app)
    {
        string prefix = $"/{ServiceHosts.Ocr}/CRSOCRService/api";

        app.MapPost($"{prefix}/Numberplate/RecogniseBytes", async (HttpRequest request) =>
            await Recognise(request, (texts, country) => new
            {
                matches = texts.Select(Plate).Where(plate => plate.Length > 0)
                    .Select(plate => new { registrationMatch = plate, confidence = 1.0f }).ToList(),
                country,
                state = (string)null,
            }));

        app.MapPost($"{prefix}/NumberplateAustria/RecogniseBytes", async (HttpRequest request) =>
            await Recognise(request, (texts, country) => new
            {
                country,
                matches = texts.Select(AustrianPlates).Where(plates => plates.Count > 0)
                    .Select(plates => new { numberplateMatches = plates, confidence = 1.0f }).ToList(),
            }));

        app.MapPost($"{prefix}/Vin/Recognise", async (HttpRequest request) =>
            await Recognise(request, (texts, _) => texts.Select(Plate).Where(text => VinPattern.IsMatch(text))
                .Select(vin => new { vin, confidence = 1.0 }).ToList()));
    }

    /// <summary>Reads the codes of the request's picture and answers what <paramref name="answer"/> makes of their texts.</summary>
    private static async Task<IResult> Recognise(HttpRequest request, Func<IReadOnlyList<string>, int?, object> answer)
    {
        using var body = await JsonDocument.ParseAsync(request.Body);
        string picture = Property(body.RootElement, "ImageBytes") ?? Property(body.RootElement, "File");
        int? country = int.TryParse(Property(body.RootElement, "Country"), out int c) ? c : null;

        IReadOnlyList<string> texts;
        try
        {
            texts = ReadCodes(Convert.FromBase64String(picture ?? ""));
        }
        catch (Exception)
        {
            return Results.Json(new { data = new { statusCode = 400, message = "The request holds no readable image." } }, statusCode: 400);
        }

        return Results.Json(new { data = answer(texts, country) });
    }

    private static string Property(JsonElement element, string name)
    {
        foreach (JsonProperty property in element.EnumerateObject())
        {
            if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return property.Value.ValueKind switch
                {
                    JsonValueKind.String => property.Value.GetString(),
                    JsonValueKind.Number => property.Value.GetRawText(),
                    _ => null,
                };
            }
        }
        return null;
    }

    /// <summary>The texts of every barcode and QR code in the picture (decoded with StbImageSharp, read with ZXing).</summary>
    private static IReadOnlyList<string> ReadCodes(byte[] picture)
    {
        if (picture.Length == 0)
        {
            throw new ArgumentException("No picture.");
        }

        ImageResult image = ImageResult.FromMemory(picture, ColorComponents.RedGreenBlueAlpha);
        var reader = new BarcodeReaderGeneric { AutoRotate = true };
        reader.Options.TryHarder = true;
        var source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        return reader.DecodeMultiple(source)?.Select(result => result.Text).Where(text => !string.IsNullOrWhiteSpace(text)).Distinct().ToList()
               ?? [];
    }

    /// <summary>A plate or VIN as read: its letters and digits, upper case.</summary>
    private static string Plate(string text) => Regex.Replace(text.ToUpperInvariant(), "[^A-Z0-9]", "");

    /// <summary>
    /// The ways an Austrian plate can be read: district code (one or two letters) and number, split at the separator
    /// where the text has one, else each split of one or two leading letters.
    /// </summary>
    private static List<object> AustrianPlates(string text)
    {
        string plate = text.Trim().ToUpperInvariant();
        Match match = AustrianPlate.Match(plate);
        if (match.Success)
        {
            return [new { region = match.Groups["region"].Value, registration = match.Groups["code"].Value }];
        }

        plate = Plate(plate);
        return Enumerable.Range(1, 2)
            .Where(length => plate.Length > length && plate[..length].All(char.IsLetter) && Regex.IsMatch(plate[length..], "^[A-Z0-9]{2,6}$"))
            .Select(length => (object)new { region = plate[..length], registration = plate[length..] })
            .ToList();
    }
}
