/*
 * Result of a software update check; SoftwareRelease reads SoftwareUpdateFile, so it needs a file
 * to be set.
 */
namespace com.fennozo.CRS.Windows.Services.Update.Software.Models;

using com.fennozo.DrasaZo.Models;

public class CheckSoftwareUpdateResult
{
    public bool SoftwareUpdateAvailable { get; set; }
    public string SoftwareRelease => SoftwareUpdateFile.SoftwareVersion;
    public SoftwareUpdateFile SoftwareUpdateFile { get; set; }
}
