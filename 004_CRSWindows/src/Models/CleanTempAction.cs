/*
 * Choice of which temporary files to clean, with numbering starting at 1.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum CleanTempAction
    {
        ALL_FILES=1,
        GRAPHICS_ONLY=2,
        DOWNLOADS_ONLY=3
    }
}
