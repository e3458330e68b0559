/*
 * Two ranks for main menu tiles, with Primary as the default zero.
 */
namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public enum MainMenuTileRank
    {
        Primary,
        Secondary
    }
}
