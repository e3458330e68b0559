namespace com.fennozo.CRS.Windows.Services.BackgroundManagement.Models;

/// <summary>
/// Notify icon settings.
/// </summary>
public class NotifyIconSettings
{

    /// <summary>
    /// Balloon tip text.
    /// </summary>
    public string BalloonTipText { get; set; }

    /// <summary>
    /// Text.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Icon.
    /// </summary>
    public string Icon { get; set; }
}
