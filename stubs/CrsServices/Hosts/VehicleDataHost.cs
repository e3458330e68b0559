// Stand-in for the vehicle data access service, answering from the stand-in's vehicle database.
using Microsoft.Data.Sqlite;

namespace CrsServices.Hosts;

/// <summary>
/// Vehicle data access service (the program's VehicleDataAccessServices.VehicleDataAccessService): the manual selection
/// steps, the search list, the vehicles by CRS id, OEM id and QR code, and the vehicle types of a region, answered from
/// the stand-in's crs_selection.sqlite (VehicleDatabase). Every call needs a bearer token (TokenHost); a look-up that
/// finds no vehicle answers 404, as the client expects. Names come in the language of the query's two-letter
/// language code where the database has it, else in English.
/// </summary>
public static class VehicleDataHost
{
    private const string From = """
        FROM vehicles v
        JOIN makes ma ON ma.id = v.make_id
        LEFT JOIN makes dm ON dm.id = v.display_make_id
        JOIN models mo ON mo.id = v.model_id
        JOIN model_info mi ON mi.id = v.model_info_id
        JOIN extra_model_info emi ON emi.id = v.extra_model_info_id
        JOIN body_style bs ON bs.id = v.body_style_id
        JOIN body_styles bss ON bss.id = bs.body_style_id
        JOIN body_style_info bsi ON bsi.id = v.body_style_info_id
        JOIN style_info_types sit ON sit.info = bsi.info
        LEFT JOIN roof_info_types rt ON rt.id = v.roof_info_type_id
        JOIN years ys ON ys.id = v.year_start_id
        JOIN years ye ON ye.id = v.year_end_id
        """;

    /// <summary>The language suffixes of the database's columns, by two-letter language code.</summary>
    private static readonly Dictionary<string, string> Suffixes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["nl"] = "nld", ["en"] = "enu", ["de"] = "ger", ["fr"] = "fra", ["es"] = "esp", ["pt"] = "por", ["it"] = "ita",
        ["pl"] = "pol", ["cs"] = "cze", ["sv"] = "swe", ["da"] = "dan", ["nb"] = "nor", ["no"] = "nor", ["fi"] = "fin",
        ["hu"] = "hun", ["hr"] = "hrv", ["he"] = "heb", ["sl"] = "slv", ["ru"] = "rus", ["ar"] = "ara", ["uk"] = "ukr",
    };

    /// <summary>The manual selection steps in order: the query parameter and the column it filters.</summary>
    private static readonly (string Parameter, Func<string, string> Column)[] Steps =
    [
        ("make", _ => "COALESCE(dm.make, ma.make)"),
        ("model", _ => "mo.model"),
        ("modelInfo", _ => "mi.info"),
        ("extraModelInfo", _ => "emi.info"),
        ("bodyStyle", l => $"COALESCE(bss.style_{l}, bss.style_enu)"),
        ("bodyStyleInfo", l => $"COALESCE(sit.info_{l}, sit.info_enu)"),
        ("rooftopType", l => $"COALESCE(rt.info_{l}, rt.info_enu, '')"),
    ];

    public static void MapVehicleDataHost(this WebApplication app)
    {
        var host = app.MapGroup($"/{ServiceHosts.VehicleData}").AddEndpointFilter(async (context, next) =>
            context.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.Ordinal)
                ? await next(context)
                : Results.Unauthorized());

        host.MapGet("/ManualSelection/Makes", (HttpRequest request) => Step(request, 0));
        host.MapGet("/ManualSelection/Models", (HttpRequest request) => Step(request, 1));
        host.MapGet("/ManualSelection/ModelInfos", (HttpRequest request) => Step(request, 2));
        host.MapGet("/ManualSelection/ExtraModelInfos", (HttpRequest request) => Step(request, 3));
        host.MapGet("/ManualSelection/BodyStyles", (HttpRequest request) => Step(request, 4));
        host.MapGet("/ManualSelection/BodyStyleInfos", (HttpRequest request) => Step(request, 5));
        host.MapGet("/ManualSelection/RooftopTypes", (HttpRequest request) => Step(request, 6));

        host.MapGet("/ManualSelection/ModelYears", (HttpRequest request) =>
        {
            var (where, parameters) = Filter(request, Steps.Length);
            var years = Query($"SELECT DISTINCT ys.year, v.month_start_id, ye.year, v.month_end_id {From} WHERE {where} ORDER BY ys.year DESC",
                parameters, reader => ModelYears(reader, 0));
            return Results.Ok(years);
        });

        host.MapPost("/ManualSelection/Vehicle", (HttpRequest request, ModelYearsBody body) =>
        {
            var (where, parameters) = Filter(request, Steps.Length);
            where += " AND ys.year = $ys AND ye.year = $ye AND v.month_start_id = $ms AND v.month_end_id IS $me";
            parameters["$ys"] = body.Start.Year;
            parameters["$ye"] = body.End.Year;
            parameters["$ms"] = body.Start.Month;
            parameters["$me"] = body.End.Month;
            var vehicles = Vehicles(request, where, parameters);
            return vehicles.Count == 0 ? Results.NotFound() : Results.Ok(vehicles[0]);
        });

        host.MapGet("/Search/MakesWithModels", (int region) =>
        {
            var rows = Query($"SELECT DISTINCT COALESCE(dm.make, ma.make), mo.model, v.vehicle_type {From} WHERE v.region_id = $region ORDER BY 1, 2, 3",
                new() { ["$region"] = region }, reader => (Make: reader.GetString(0), Model: reader.GetString(1), VehicleType: reader.GetInt32(2)));
            return Results.Ok(rows.GroupBy(row => row.Make).Select(make => new
            {
                make = make.Key,
                models = make.Select(row => new { model = row.Model, vehicleType = row.VehicleType }),
            }));
        });

        host.MapGet("/Vehicles/ByOemId", (HttpRequest request, string oemId, int? region) =>
            Found(Vehicles(request, $"v.rec_id IN (SELECT rec_id FROM cross_link WHERE dat_nr = $key){RegionFilter(region)}",
                new() { ["$key"] = oemId, ["$region"] = region })));

        host.MapGet("/Vehicles/ByQrCode", (HttpRequest request, string qrCode, int? region) =>
            Found(Vehicles(request, $"v.rec_id IN (SELECT rec_id FROM qr_codes WHERE qr_code = $key){RegionFilter(region)}",
                new() { ["$key"] = qrCode, ["$region"] = region })));

        host.MapGet("/Vehicles/ByCrsId", (HttpRequest request, int crsId, int? region) =>
            Found(Vehicles(request, $"v.rec_id = $key{RegionFilter(region)}", new() { ["$key"] = crsId, ["$region"] = region })));

        host.MapGet("/VehicleTypes", (int region) =>
            Results.Ok(Query("SELECT DISTINCT vehicle_type FROM vehicles WHERE region_id = $region ORDER BY vehicle_type",
                new() { ["$region"] = region }, reader => reader.GetInt32(0))));
    }

    /// <summary>The distinct names of manual selection step <paramref name="step"/>, filtered by the steps before it.</summary>
    private static IResult Step(HttpRequest request, int step)
    {
        var (where, parameters) = Filter(request, step);
        string column = Steps[step].Column(Language(request));
        return Results.Ok(Query($"SELECT DISTINCT {column} {From} WHERE {where} ORDER BY 1", parameters, reader => reader.GetString(0)));
    }

    /// <summary>The region, vehicle type, worst case and the first <paramref name="steps"/> steps of the query as a WHERE clause.</summary>
    private static (string Where, Dictionary<string, object> Parameters) Filter(HttpRequest request, int steps)
    {
        var query = request.Query;
        var parameters = new Dictionary<string, object>
        {
            ["$region"] = int.Parse(query["region"]),
            ["$vehicleType"] = int.Parse(query["vehicleType"]),
        };
        string where = "v.region_id = $region AND v.vehicle_type = $vehicleType";
        if (string.Equals(query["isWorstCase"], "true", StringComparison.OrdinalIgnoreCase))
        {
            where += " AND mi.info = '?'";
        }

        string language = Language(request);
        for (int i = 0; i < steps; i++)
        {
            where += $" AND {Steps[i].Column(language)} = ${Steps[i].Parameter}";
            parameters["$" + Steps[i].Parameter] = (string)query[Steps[i].Parameter] ?? string.Empty;
        }

        return (where, parameters);
    }

    private static string RegionFilter(int? region) => region.HasValue ? " AND v.region_id = $region" : string.Empty;

    private static string Language(HttpRequest request)
        => Suffixes.GetValueOrDefault((string)request.Query["language"] ?? string.Empty, "enu");

    private static IResult Found<T>(List<T> items) => items.Count == 0 ? Results.NotFound() : Results.Ok(items);

    /// <summary>The vehicles that match <paramref name="where"/>, in the client's Vehicle shape.</summary>
    private static List<object> Vehicles(HttpRequest request, string where, Dictionary<string, object> parameters)
    {
        string l = Language(request);
        return Query($"""
            SELECT ys.year, v.month_start_id, ye.year, v.month_end_id, v.rec_id, v.region_id, v.vehicle_type,
                COALESCE(dm.make, ma.make), mo.model, mi.info, emi.info, COALESCE(bss.style_{l}, bss.style_enu),
                COALESCE(sit.info_{l}, sit.info_enu), COALESCE(rt.info_{l}, rt.info_enu, '')
            {From} WHERE {where} ORDER BY v.rec_id
            """,
            parameters,
            reader => (object)new
            {
                crsId = reader.GetInt32(4),
                region = reader.GetInt32(5),
                vehicleType = reader.GetInt32(6),
                make = reader.GetString(7),
                model = reader.GetString(8),
                modelInfo = reader.GetString(9),
                extraModelInfo = reader.GetString(10),
                bodyStyle = reader.GetString(11),
                bodyStyleInfo = reader.GetString(12),
                rooftopType = reader.GetString(13),
                modelYears = ModelYears(reader, 0),
                isAuthorizedForRescueSheet = true,
            });
    }

    /// <summary>The client's ModelYears shape from the columns start year, start month, end year, end month at <paramref name="first"/>.</summary>
    private static object ModelYears(SqliteDataReader reader, int first) => new
    {
        start = new { year = reader.GetInt32(first), month = reader.IsDBNull(first + 1) ? 1 : reader.GetInt32(first + 1) },
        end = new { year = reader.GetInt32(first + 2), month = reader.IsDBNull(first + 3) ? (int?)null : reader.GetInt32(first + 3) },
        ukIdentifier = (string)null,
    };

    private static List<T> Query<T>(string sql, Dictionary<string, object> parameters, Func<SqliteDataReader, T> read)
    {
        using var connection = VehicleDatabase.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        var rows = new List<T>();
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            rows.Add(read(reader));
        }

        return rows;
    }

    /// <summary>The body of ManualSelection/Vehicle: the model years the user chose.</summary>
    public sealed record ModelYearsBody(YearMonth Start, YearMonth End, string UkIdentifier);

    public sealed record YearMonth(int Year, int? Month);
}
