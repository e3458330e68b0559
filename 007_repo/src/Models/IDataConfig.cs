/*
 * Database config model; the attribute makes Json.NET deserialize this interface through the
 * InterfaceConverter for DbDataConfig, and LatestDatabase is compared as a string with the current
 * version.
 */
using Newtonsoft.Json;

namespace com.fennozo.DrasaZo.Models
{
    [JsonConverter(typeof(com.fennozo.DrasaZo.Serialisation.InterfaceConverter<DbDataConfig>))]
    public interface IDataConfig
    {
        string DataRelease { get; set; }

        string LatestDatabase { get; set; }

        string ReleaseFileName { get; set; }

        ulong ReleaseFileSize { get; set; }

        string FirstUpdate { get; set; }

        bool FinalUpdate { get; set; }

    }
}
