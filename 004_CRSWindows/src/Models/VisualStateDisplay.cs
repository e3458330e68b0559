/*
 * Display layouts numbered 1 to 3, so zero matches no member.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum VisualStateDisplay
    {
        FULLSCREEN_LANDSCAPE = 1,
        SIDE_BY_SIDE = 2,
        FULLSCREEN_PORTRAIT = 3
    }
}
