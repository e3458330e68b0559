/*
 * Database update result; the version fields and the three file entries are filled only when the
 * config's latest version differs from the current one, while FinalUpdate is always copied.
 */
namespace com.fennozo.DrasaZo.Models
{
    public interface IDatabaseUpdateCheckResult: IUpdateCheckResult
    {
        string DBVersion { get; set; }

        string FirstUpdateVersion { get; set; }

        string DataReleaseVersion { get; set; }

        DatabaseSelectionFile DatabaseSelectionFile { get; set; }

        DatabaseInfoFile DatabaseInfoFile { get; set; }

       InitialDataFile InitialDataFile { get; set; }

       bool FinalUpdate { get; set; }
    }
}
