/*
 * Database side of a configuration: data release, latest database, release file name and size,
 * first update, and a final-update flag.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class DataConfigViewModel
    {
        public string? DataRelease { get; set; }

        public string? LatestDatabase { get; set; }

        public string? ReleaseFileName { get; set; }

        public ulong ReleaseFileSize { get; set; }

        public string? FirstUpdate { get; set; }

        public bool FinalUpdate { get; set; }
    }
}
