// Stand-in for the vehicle registration service (VRS), answering from a small registration data set.
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CrsServices.Hosts;

/// <summary>
/// Vehicle registration service (VRS), at the paths the BriviDex client calls:
/// POST {vrs}/VehicleRegistrationService/VehicleRegistrationService/licenseplaterequest | vincoderequest | vrsdatarequest
/// | vrddatarequest (XML in, XML out) and GET .../AvailableCountries/{licenseCode}?languageId=N. The gateway's path
/// /CRSProxyService/VehicleRegistrationService/{operation} answers the same. Answers come from data/vrs/registrations.json:
/// registrations by country and plate or VIN, each naming the vehicles (rec ids) of the stand-in's vehicle database.
/// Request status: 8 = registration found, 9 = none, with the extended status 3 (plate or VIN format invalid for the
/// country), 5 (empty request) or 9 (no data from the registration authority).
/// </summary>
public static class VrsHost
{
    private static readonly XNamespace Ns = "http://schemas.fennozo.com/service";
    private static readonly Regex VinPattern = new("^[A-HJ-NPR-Z0-9]{17}$");
    private static readonly Lazy<JsonElement> Data = new(() =>
        JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "vrs", "registrations.json"))).RootElement);

    public static void MapVrsHost(this WebApplication app)
    {
        foreach (string prefix in new[] { $"/{ServiceHosts.Vrs}/VehicleRegistrationService/VehicleRegistrationService", "/CRSProxyService/VehicleRegistrationService" })
        {
            app.MapPost($"{prefix}/{{operation}}", async (string operation, HttpRequest request) =>
            {
                XDocument xml = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                return operation.ToLowerInvariant() switch
                {
                    "licenseplaterequest" => Xml(VehicleReply(xml, "lp_reply", "license_plate_info", "license_plate_reg", "license_plate_results", "license_plate_result", "plate")),
                    "vincoderequest" => Xml(VehicleReply(xml, "vc_reply", "vin_code_info", "vin_code_reg", "vin_code_results", "vin_code_result", "vin")),
                    "vrddatarequest" => Xml(RegisteredDataReply(xml)),
                    "vrsdatarequest" => Xml(SharedRegistrationsReply(xml)),
                    _ => Results.NotFound(),
                };
            });
            app.MapGet($"{prefix}/AvailableCountries/{{licenseCode}}", (string licenseCode) => Xml(AvailableCountries()));
        }
    }

    private static IResult Xml(XElement reply) => Results.Text(reply.ToString(), "application/xml", Encoding.UTF8);

    private static string Value(XDocument request, string localName)
        => request.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value?.Trim() ?? string.Empty;

    private static IEnumerable<JsonElement> Registrations => Data.Value.GetProperty("registrations").EnumerateArray();

    private static string Normalise(string registration) => Regex.Replace(registration.ToUpperInvariant(), "[^A-Z0-9]", "");

    /// <summary>The lp_reply / vc_reply for the plate or VIN of the request in the request's country.</summary>
    private static XElement VehicleReply(XDocument request, string root, string info, string regElement, string results, string result, string key)
    {
        string registration = Value(request, regElement);
        int country = int.TryParse(Value(request, "country"), out int c) ? c : 0;
        string wanted = Normalise(registration);

        (int status, int statusExt, string description) = (8, 0, "Registration found");
        List<JsonElement> matches = [];
        if (wanted.Length == 0)
        {
            (status, statusExt, description) = (9, 5, "Empty request");
        }
        else if (!IsValid(wanted, country, key))
        {
            (status, statusExt, description) = (9, 3, "Invalid registration format");
        }
        else
        {
            matches = Registrations.Where(r => (key == "vin" || r.GetProperty("country").GetInt32() == country)
                                               && Normalise(r.GetProperty(key).GetString()) == wanted).ToList();
            if (matches.Count == 0)
            {
                (status, statusExt, description) = (9, 9, "No registration found");
            }
        }

        return new XElement(Ns + root,
            new XElement(Ns + info,
                new XElement(Ns + regElement, registration),
                new XElement(Ns + "req_status",
                    new XElement(Ns + "status_code", status),
                    new XElement(Ns + "status_desc", description),
                    new XElement(Ns + "status_code_ext", statusExt)),
                new XElement(Ns + "reg_qty", matches.Count),
                new XElement(Ns + results, matches.Select(m => VehicleResult(result, m)))),
            new XElement(Ns + "settings",
                new XElement(Ns + "country", country),
                new XElement(Ns + "database_version", Value(request, "database_version"))));
    }

    private static bool IsValid(string registration, int country, string key)
    {
        if (key == "vin")
        {
            return VinPattern.IsMatch(registration);
        }

        JsonElement? entry = Data.Value.GetProperty("countries").EnumerateArray()
            .Cast<JsonElement?>().FirstOrDefault(e => e.Value.GetProperty("id").GetInt32() == country);
        string pattern = entry?.GetProperty("plateRegex").GetString();
        return entry is not null && (string.IsNullOrEmpty(pattern) || Regex.IsMatch(registration, pattern));
    }

    /// <summary>One registration with its CRS matches: the vehicles of the stand-in's vehicle database.</summary>
    private static XElement VehicleResult(string element, JsonElement registration)
    {
        var recIds = registration.GetProperty("recIds").EnumerateArray().Select(r => r.GetInt32()).ToList();
        return new XElement(Ns + element,
            new XElement(Ns + "reg_description", registration.GetProperty("description").GetString()),
            new XElement(Ns + "reg_id", registration.GetProperty("regId").GetString()),
            new XElement(Ns + "crs_qty", recIds.Count),
            new XElement(Ns + "crs_status",
                new XElement(Ns + "status_code_ext", 0),
                new XElement(Ns + "status_desc_ext", "")),
            new XElement(Ns + "crs_results", recIds.Select(CrsResult)),
            new XElement(Ns + "result_info_table"),
            new XElement(Ns + "vehicle_properties",
                new XElement(Ns + "weight_in_kg", registration.GetProperty("weightInKg").GetInt32())));
    }

    /// <summary>A CRS match: the vehicle's description and rescue-sheet file as the vehicle database holds them.</summary>
    private static XElement CrsResult(int recId)
    {
        using var connection = VehicleDatabase.Open();
        using var command = connection.CreateCommand();
        command.CommandText = """
            SELECT ma.make || ' ' || mo.model || ' ' || mi.info || ' (' || ys.year || '-' || ye.year || ')', g.vehicle_file_nr, g.upd_version
            FROM vehicles v
            JOIN makes ma ON ma.id = v.make_id
            JOIN models mo ON mo.id = v.model_id
            JOIN model_info mi ON mi.id = v.model_info_id
            JOIN years ys ON ys.id = v.year_start_id
            JOIN years ye ON ye.id = v.year_end_id
            JOIN graphics g ON g.id = v.graphic_id
            WHERE v.rec_id = $recId
            """;
        command.Parameters.AddWithValue("$recId", recId);
        using var reader = command.ExecuteReader();
        bool found = reader.Read();
        return new XElement(Ns + "crs_result",
            new XElement(Ns + "rec_id", recId),
            new XElement(Ns + "desc", found ? reader.GetString(0) : ""),
            new XElement(Ns + "crs_file_version", found ? reader.GetString(2) : ""),
            new XElement(Ns + "crs_file_name", found ? $"{reader.GetString(1)}.mpfz" : ""));
    }

    /// <summary>
    /// The vrd_reply for the registration id of the request: its registered data (RDW form), gzipped and base64-coded.
    /// </summary>
    private static XElement RegisteredDataReply(XDocument request)
    {
        string regId = Value(request, "reg_id");
        JsonElement? registration = Registrations.Cast<JsonElement?>()
            .FirstOrDefault(r => r.Value.GetProperty("regId").GetString() == regId);
        string result = null;
        int country = 0;
        if (registration is { } found && found.TryGetProperty("registeredData", out JsonElement data))
        {
            country = found.GetProperty("country").GetInt32();
            var rdw = new XElement("VRTG-STAND-GEG", data.EnumerateObject().Select(p => new XElement(p.Name, p.Value.ToString())));
            result = Packed(rdw.ToString());
        }

        return new XElement(Ns + "vrd_reply",
            new XElement(Ns + "vrd_info",
                result is null ? null : new XElement(Ns + "vrd_result", result),
                new XElement(Ns + "vrd_version", Value(request, "vrd_version"))),
            new XElement(Ns + "settings", new XElement(Ns + "country", country)));
    }

    /// <summary>A reply carried inside another: gzipped and base64-coded (the program's Utils.DecodeAndDeflate).</summary>
    private static string Packed(string text)
    {
        using var buffer = new MemoryStream();
        using (var gzip = new GZipStream(buffer, CompressionLevel.Optimal))
        {
            gzip.Write(Encoding.UTF8.GetBytes(text));
        }
        return Convert.ToBase64String(buffer.ToArray());
    }

    /// <summary>
    /// The vrs_reply of the dispatch centre: the plate requests shared with the device (id_code, or "*" for every
    /// device), each with the lp_reply (packed) the plate gets now; response type 1 = licence plate.
    /// </summary>
    private static XElement SharedRegistrationsReply(XDocument request)
    {
        string idCode = Value(request, "id_code");
        var shared = Data.Value.GetProperty("shared").EnumerateArray()
            .Where(s => s.GetProperty("idCode").GetString() is "*" || s.GetProperty("idCode").GetString() == idCode);
        return new XElement(Ns + "vrs_reply",
            new XElement(Ns + "vrs_results", shared.Select(s =>
            {
                var lpRequest = new XDocument(new XElement(Ns + "lp_request",
                    new XElement(Ns + "license_plate_info", new XElement(Ns + "license_plate_reg", s.GetProperty("plate").GetString())),
                    new XElement(Ns + "settings", new XElement(Ns + "country", s.GetProperty("country").GetInt32()))));
                return new XElement(Ns + "vrs_data",
                    new XElement(Ns + "request_date", s.GetProperty("date").GetString()),
                    new XElement(Ns + "vrs_response", Packed(VehicleReply(lpRequest, "lp_reply", "license_plate_info", "license_plate_reg", "license_plate_results", "license_plate_result", "plate").ToString())),
                    new XElement(Ns + "vrs_response_type", 1));
            })));
    }

    /// <summary>The countries of the VRS and what each offers (ArrayOfVisSupportedCountry).</summary>
    private static XElement AvailableCountries()
        => new("ArrayOfVisSupportedCountry",
            Data.Value.GetProperty("countries").EnumerateArray().Select(c => new XElement("VisSupportedCountry",
                new XElement("CountryName", c.GetProperty("name").GetString()),
                new XElement("CountryId", c.GetProperty("name").GetString()),
                new XElement("VisActions", c.GetProperty("actions").EnumerateArray().Select(a => new XElement("VisAction", a.GetString()))),
                new XElement("ValidPlateRegexPattern", c.GetProperty("plateRegex").GetString()),
                new XElement("CountryPlateCode", c.GetProperty("plateCode").GetString()))));
}
