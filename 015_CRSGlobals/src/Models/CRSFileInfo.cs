/*
 * Holds a file name and a version string, both settable.
 */
namespace com.fennozo.CRSGlobals.Models;

public class CRSFileInfo
{
    public string FileName { get; set; }

    public String Version { get; set; }
}
