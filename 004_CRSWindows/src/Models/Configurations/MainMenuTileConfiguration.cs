namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Configuration containing the tilerank an menu item has in the main menu screen
    /// </summary>
    public record MainMenuTileConfiguration(MainMenuItemID MainMenuItemId, MainMenuTileRank MainMenuTileRank);
}
