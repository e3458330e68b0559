// Part of the stand-in server stubs/CrsServices: the .mpfz graphic files of its vehicles.
using System.Globalization;
using System.IO.Compression;
using System.Security;

namespace CrsServices.Hosts;

/// <summary>
/// The vehicle graphics of the stand-in's data set: an SVG drawing of each vehicle, computed from its database row.
/// The local rescue-sheet engine (stubs/CRS.SvgParser) reads it as the vehicle's .mpf file, zipped as
/// &lt;vehicle_file_nr&gt;.mpfz; the graphic service answers with it.
/// </summary>
public static class VehicleGraphicFiles
{
    /// <summary>
    /// A vehicle of the data set with its graphic.
    /// </summary>
    public sealed record GraphicVehicle(long RecId, string Make, string Model, string ModelInfo, string VehicleFileNr, string Components, string FuelType);

    private const string Query =
        "SELECT v.rec_id, mk.make, md.model, mi.info, g.vehicle_file_nr, g.components, ft.type_enu FROM vehicles v " +
        "JOIN makes mk ON mk.id = v.make_id JOIN models md ON md.id = v.model_id JOIN model_info mi ON mi.id = v.model_info_id " +
        "JOIN graphics g ON g.id = v.graphic_id LEFT JOIN fuel_types ft ON ft.id = v.fuel_type_id";

    /// <summary>
    /// Every vehicle of the data set that has a graphic.
    /// </summary>
    public static List<GraphicVehicle> All()
    {
        using var connection = VehicleDatabase.Open();
        using var command = connection.CreateCommand();
        command.CommandText = Query;
        return Read(command);
    }

    /// <summary>
    /// The vehicle of a CRS id (rec_id), or null if the data set has no graphic for it.
    /// </summary>
    public static GraphicVehicle Find(long recId)
    {
        using var connection = VehicleDatabase.Open();
        using var command = connection.CreateCommand();
        command.CommandText = Query + " WHERE v.rec_id = $recId";
        command.Parameters.AddWithValue("$recId", recId);
        return Read(command).FirstOrDefault();
    }

    /// <summary>
    /// The drawing of a vehicle: an outline with its make, model and safety components.
    /// </summary>
    public static string Drawing(GraphicVehicle vehicle, double width = 400, double height = 200, string extraLines = null)
    {
        string w = width.ToString(CultureInfo.InvariantCulture);
        string h = height.ToString(CultureInfo.InvariantCulture);
        string title = SecurityElement.Escape($"{vehicle.Make} {vehicle.Model} {vehicle.ModelInfo}");
        return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{w}\" height=\"{h}\" viewBox=\"0 0 400 240\">" +
               $"<title>{title}</title>" +
               "<rect x=\"40\" y=\"70\" width=\"320\" height=\"70\" rx=\"20\" fill=\"none\" stroke=\"#000000\" stroke-width=\"4\"/>" +
               "<circle cx=\"110\" cy=\"145\" r=\"22\" fill=\"#000000\"/><circle cx=\"290\" cy=\"145\" r=\"22\" fill=\"#000000\"/>" +
               $"<text x=\"200\" y=\"40\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"18\">{title}</text>" +
               $"<text x=\"200\" y=\"110\" text-anchor=\"middle\" font-family=\"sans-serif\" font-size=\"14\">{SecurityElement.Escape(vehicle.Components)}</text>" +
               (extraLines ?? string.Empty) +
               "</svg>";
    }

    /// <summary>
    /// Writes &lt;vehicle_file_nr&gt;.mpfz (a zip holding &lt;vehicle_file_nr&gt;.mpf, the vehicle's drawing) for every vehicle
    /// of the data set into <paramref name="folder"/>, and returns the paths written.
    /// </summary>
    public static List<string> BuildMpfzFiles(string folder)
    {
        Directory.CreateDirectory(folder);
        var written = new List<string>();
        foreach (var vehicle in All().GroupBy(v => v.VehicleFileNr).Select(g => g.First()))
        {
            string path = Path.Combine(folder, vehicle.VehicleFileNr + ".mpfz");
            File.Delete(path);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(vehicle.VehicleFileNr + ".mpf").Open()))
            {
                writer.Write(Drawing(vehicle));
            }
            written.Add(path);
        }
        return written;
    }

    private static List<GraphicVehicle> Read(Microsoft.Data.Sqlite.SqliteCommand command)
    {
        var vehicles = new List<GraphicVehicle>();
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            vehicles.Add(new GraphicVehicle(reader.GetInt64(0), reader.GetString(1), reader.GetString(2), reader.GetString(3),
                reader.GetString(4), reader.IsDBNull(5) ? string.Empty : reader.GetString(5), reader.IsDBNull(6) ? string.Empty : reader.GetString(6)));
        }
        return vehicles;
    }
}
