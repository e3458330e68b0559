// Part of the stand-in server stubs/CrsServices: the data release, incremental update and installer it serves.
using System.IO.Compression;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

namespace CrsServices.Hosts;

/// <summary>
/// The data and software release the update hosts serve, built once (on first use) into a temporary folder laid out
/// as the file storage container crs-windows-production: the full data release of the stand-in's vehicle database
/// (VehicleDatabase, version 2026.12.1 of release 2026.12) and an incremental update after it (data/update/update.sql,
/// version 2026.12.2), each with its zipped crs_selection.sqlite, its .mpfz files and its update_list_&lt;version&gt;.xml,
/// and a small installer file of a later software version.
/// </summary>
public static class UpdateRelease
{
    /// <summary>The software version the update service offers as the latest one.</summary>
    public const string SoftwareVersion = "1.1.0";

    /// <summary>The file storage container the program downloads from (DrasaZoApiClient).</summary>
    public const string Container = "crs-windows-production";

    private static readonly Lazy<Built> Current = new(Build);

    /// <summary>The data release (graphics.release of the vehicle database), e.g. 2026.12.</summary>
    public static string Release => Current.Value.Release;

    /// <summary>The database version of the full release (version_history of the vehicle database).</summary>
    public static string FullDatabase => Current.Value.FullDatabase;

    /// <summary>The database version of the incremental update after the full release.</summary>
    public static string IncrementalDatabase => Current.Value.IncrementalDatabase;

    /// <summary>The vehicle files (vehicle_file_nr) the incremental update adds or changes.</summary>
    public static IReadOnlyList<string> IncrementalVehicleFiles => Current.Value.IncrementalVehicleFiles;

    /// <summary>The folder that holds the container's files, each under its key.</summary>
    public static string StorageFolder => Current.Value.StorageFolder;

    /// <summary>The name of the full release's zip of .mpfz files.</summary>
    public static string ReleaseFileName => $"release_{Release}.zip";

    /// <summary>The key of the installer of <see cref="SoftwareVersion"/>.</summary>
    public static string InstallerKey => $"CRSUpdates/win/software/{SoftwareVersion}/CRS_Setup_{SoftwareVersion}.msi";

    /// <summary>The size in bytes of the file under <paramref name="key"/>.</summary>
    public static long Size(string key) => new FileInfo(Path.Combine(StorageFolder, key)).Length;

    private sealed record Built(string StorageFolder, string Release, string FullDatabase, string IncrementalDatabase, IReadOnlyList<string> IncrementalVehicleFiles);

    private const string VehicleQuery =
        "SELECT v.rec_id, mk.make, md.model, mi.info, g.vehicle_file_nr, g.components, ft.type_enu, g.upd_version, g.upd_package FROM vehicles v " +
        "JOIN makes mk ON mk.id = v.make_id JOIN models md ON md.id = v.model_id JOIN model_info mi ON mi.id = v.model_info_id " +
        "JOIN graphics g ON g.id = v.graphic_id LEFT JOIN fuel_types ft ON ft.id = v.fuel_type_id ORDER BY v.rec_id";

    private sealed record ReleaseVehicle(VehicleGraphicFiles.GraphicVehicle Graphic, string UpdVersion, string UpdPackage);

    private static Built Build()
    {
        string work = Directory.CreateTempSubdirectory("crs-stand-in-update-").FullName;
        string storage = Path.Combine(work, Container);

        // The full release: the stand-in's vehicle database and its .mpfz files.
        string fullPath = Path.Combine(work, "full", VehicleDatabase.FileName);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        VehicleDatabase.Build(fullPath);
        string release = Scalar(fullPath, "SELECT release FROM graphics ORDER BY id LIMIT 1");
        string full = Scalar(fullPath, "SELECT label FROM version_history ORDER BY id DESC LIMIT 1");

        // The incremental update: the same database with data/update/update.sql run on it.
        string incrementalPath = Path.Combine(work, "incremental", VehicleDatabase.FileName);
        Directory.CreateDirectory(Path.GetDirectoryName(incrementalPath));
        File.Copy(fullPath, incrementalPath);
        Execute(incrementalPath, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", ServiceHosts.Update, "update.sql")));
        string incremental = Scalar(incrementalPath, "SELECT label FROM version_history ORDER BY id DESC LIMIT 1");

        List<ReleaseVehicle> fullVehicles = Vehicles(fullPath);
        List<ReleaseVehicle> changed = Vehicles(incrementalPath).Where(v => v.UpdPackage == incremental).ToList();

        // Full release, as the update (DrasaZo) server names it (flat keys) and as the update service API names it.
        string mpfzFolder = Path.Combine(work, "mpfz");
        List<string> mpfzFiles = VehicleGraphicFiles.BuildMpfzFiles(mpfzFolder);
        foreach (string folder in new[] { storage, Path.Combine(storage, "CRSUpdates", release) })
        {
            Directory.CreateDirectory(folder);
            ZipFiles(Path.Combine(folder, $"release_{release}.zip"), mpfzFiles);
        }
        foreach (string folder in new[] { storage, Path.Combine(storage, "CRSUpdates", release, full) })
        {
            Directory.CreateDirectory(folder);
            ZipFiles(Path.Combine(folder, $"crs_selection_{full}.zip"), [fullPath]);
            WriteUpdateList(Path.Combine(folder, $"update_list_{full}.xml"), full, fullVehicles, _ => "new");
        }

        // Incremental update: CRSUpdates/<release>/<version>/..., the changed vehicles' .mpfz files unzipped.
        string incrementalFolder = Path.Combine(storage, "CRSUpdates", release, incremental);
        Directory.CreateDirectory(incrementalFolder);
        ZipFiles(Path.Combine(incrementalFolder, $"crs_selection_{incremental}.zip"), [incrementalPath]);
        WriteUpdateList(Path.Combine(incrementalFolder, $"update_list_{incremental}.xml"), incremental, changed,
            v => v.UpdVersion == "1" ? "new" : "modified");
        foreach (ReleaseVehicle vehicle in changed.GroupBy(v => v.Graphic.VehicleFileNr).Select(g => g.First()))
        {
            using var archive = ZipFile.Open(Path.Combine(incrementalFolder, vehicle.Graphic.VehicleFileNr + ".mpfz"), ZipArchiveMode.Create);
            using var writer = new StreamWriter(archive.CreateEntry(vehicle.Graphic.VehicleFileNr + ".mpf").Open());
            writer.Write(VehicleGraphicFiles.Drawing(vehicle.Graphic));
        }

        // Software update: a small installer file.
        string installer = Path.Combine(storage, InstallerKey);
        Directory.CreateDirectory(Path.GetDirectoryName(installer));
        File.WriteAllText(installer, $"CRS stand-in installer {SoftwareVersion}");

        return new Built(storage, release, full, incremental,
            changed.Select(v => v.Graphic.VehicleFileNr).Distinct().ToList());
    }

    private static SqliteConnection Open(string path)
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        connection.Open();
        return connection;
    }

    private static string Scalar(string path, string sql)
    {
        using var connection = Open(path);
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return Convert.ToString(command.ExecuteScalar());
    }

    private static void Execute(string path, string sql)
    {
        using var connection = Open(path);
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    private static List<ReleaseVehicle> Vehicles(string path)
    {
        using var connection = Open(path);
        using var command = connection.CreateCommand();
        command.CommandText = VehicleQuery;
        using var reader = command.ExecuteReader();
        var vehicles = new List<ReleaseVehicle>();
        while (reader.Read())
        {
            string Text(int i) => reader.IsDBNull(i) ? string.Empty : reader.GetString(i);
            vehicles.Add(new ReleaseVehicle(
                new VehicleGraphicFiles.GraphicVehicle(reader.GetInt64(0), Text(1), Text(2), Text(3), Text(4), Text(5), Text(6)),
                Text(7), Text(8)));
        }
        return vehicles;
    }

    private static void ZipFiles(string zipPath, IEnumerable<string> files)
    {
        File.Delete(zipPath);
        using var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        foreach (string file in files)
        {
            archive.CreateEntryFromFile(file, Path.GetFileName(file));
        }
    }

    /// <summary>
    /// update_list_&lt;version&gt;.xml as the program reads it (Models/Updates/UpdateListDoc): one product for every
    /// product type, one vehicle_info per make, model and model info with the CRS ids (rec_id) it covers.
    /// </summary>
    private static void WriteUpdateList(string path, string version, List<ReleaseVehicle> vehicles, Func<ReleaseVehicle, string> reason)
    {
        var document = new XDocument(
            new XElement("update_list", new XAttribute("version", version),
                new XElement("product", new XAttribute("target", "all"),
                    vehicles.GroupBy(v => $"{v.Graphic.Make} {v.Graphic.Model} {v.Graphic.ModelInfo}")
                        .Select(g => new XElement("vehicle_info",
                            new XElement("desc", g.Key),
                            new XElement("region", string.Empty),
                            new XElement("reason", reason(g.First())),
                            new XElement("rec_ids", g.Select(v => new XElement("rec_id", v.Graphic.RecId))))))));
        using var writer = new StreamWriter(path, false, new System.Text.UTF8Encoding(false));
        document.Save(writer);
    }
}
