/*
 * Holds application release details: version, minimum OS and source, each nullable.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class AppConfigViewModel
    {
        public string? Version { get; set; }

        public string? MinOS { get; set; }

        public string? Source { get; set; }
    }
}
