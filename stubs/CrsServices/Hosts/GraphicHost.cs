// Stand-in for the graphic service: a rescue-sheet SVG computed from the request's vehicle and registration.
using System.Globalization;
using System.Security;
using System.Text;
using System.Text.Json;

namespace CrsServices.Hosts;

/// <summary>
/// The graphic service (GraphicServices.GraphicService.RequestGraphicAsync): POST graphic/Graphic/{language} with a
/// GraphicRequest (RecId, Dimensions, PrefersColorScheme, BrowserType, RegistrationNumber, FuelTypeDescription,
/// WeightInKg) answers the vehicle's rescue sheet as SVG, computed from the vehicle of the data set and the registration
/// data of the request, with the file name (&lt;vehicle_file_nr&gt;.svg) in Content-Disposition filename*.
/// A CRS id without a graphic is answered with 404.
/// </summary>
public static class GraphicHost
{
    public static void MapGraphicHost(this WebApplication app)
    {
        app.MapPost($"/{ServiceHosts.Graphic}/Graphic/{{language}}", async (HttpContext context, string language) =>
        {
            using var body = await JsonDocument.ParseAsync(context.Request.Body);
            JsonElement request = body.RootElement;
            var vehicle = VehicleGraphicFiles.Find((long)(Number(request, "RecId") ?? 0));
            if (vehicle is null)
            {
                return Results.NotFound();
            }

            double width = 800, height = 600;
            if (request.TryGetProperty("Dimensions", out var dimensions) && dimensions.ValueKind == JsonValueKind.Object)
            {
                width = Number(dimensions, "Width") is double w && w > 0 ? w : width;
                height = Number(dimensions, "Height") is double h && h > 0 ? h : height;
            }
            bool dark = Number(request, "PrefersColorScheme") == 1;

            var lines = new StringBuilder();
            int y = 170;
            foreach (var (caption, value) in new[]
                     {
                         ("Registration", Text(request, "RegistrationNumber")),
                         ("Fuel", Text(request, "FuelTypeDescription") ?? vehicle.FuelType),
                         ("Weight", Number(request, "WeightInKg") is double kg ? $"{kg.ToString(CultureInfo.InvariantCulture)} kg" : null),
                         ("Language", language),
                     })
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    lines.Append($"<text x=\"10\" y=\"{y}\" font-family=\"sans-serif\" font-size=\"12\">{SecurityElement.Escape($"{caption}: {value}")}</text>");
                    y += 14;
                }
            }

            string svg = VehicleGraphicFiles.Drawing(vehicle, width, height, lines.ToString());
            if (dark)
            {
                svg = svg.Replace("#000000", "#FFFFFF");
            }

            context.Response.Headers.ContentDisposition = $"attachment; filename=\"{vehicle.VehicleFileNr}.svg\"; filename*=UTF-8''{vehicle.VehicleFileNr}.svg";
            return Results.Text(svg, "image/svg+xml", Encoding.UTF8);
        });
    }

    private static double? Number(JsonElement element, string name)
        => element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.Number ? value.GetDouble() : null;

    private static string Text(JsonElement element, string name)
        => element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
}
