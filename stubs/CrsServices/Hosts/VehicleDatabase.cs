// Part of the stand-in server stubs/CrsServices: builds its vehicle database from the shipped schema and data set.
using Microsoft.Data.Sqlite;

namespace CrsServices.Hosts;

/// <summary>
/// The stand-in's vehicle database crs_selection.sqlite: built from the schema shipped with the program
/// (004_CRSWindows/Data/crs_selection.sql) and the stand-in's data set (data/vehicledata/vehicles.sql), both copied
/// to the output folder.
/// </summary>
public static class VehicleDatabase
{
    public const string FileName = "crs_selection.sqlite";

    private static readonly Lazy<string> Built = new(() =>
    {
        string folder = Directory.CreateTempSubdirectory("crs-stand-in-vehicledata-").FullName;
        string path = Path.Combine(folder, FileName);
        Build(path);
        return path;
    });

    /// <summary>
    /// The database this run of the stand-in answers from, built once into a temporary folder.
    /// </summary>
    public static string Current => Built.Value;

    /// <summary>
    /// Builds a new crs_selection.sqlite at <paramref name="path"/> (an existing file is replaced).
    /// </summary>
    public static void Build(string path)
    {
        string dataFolder = Path.Combine(AppContext.BaseDirectory, "data", ServiceHosts.VehicleData);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        using var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        connection.Open();
        using var transaction = connection.BeginTransaction();
        foreach (string script in new[] { "crs_selection.sql", "vehicles.sql" })
        {
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = File.ReadAllText(Path.Combine(dataFolder, script));
            command.ExecuteNonQuery();
        }
        transaction.Commit();
    }

    /// <summary>
    /// Opens the database of this run read-only.
    /// </summary>
    public static SqliteConnection Open()
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Current, Mode = SqliteOpenMode.ReadOnly }.ToString());
        connection.Open();
        return connection;
    }
}
