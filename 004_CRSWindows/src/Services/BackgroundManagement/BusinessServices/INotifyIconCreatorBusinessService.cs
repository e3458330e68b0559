namespace com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;

using com.fennozo.CRS.Windows.Services.BackgroundManagement.Models;
using System.Windows.Forms;

/// <summary>
/// Notify icon business service.
/// </summary>
public interface INotifyIconCreatorBusinessService
{
    /// <summary>
    /// Create notify icon in the system tray.
    /// </summary>
    /// <param name="notifyIconSettings">Notify icon settings.</param>
    /// <returns>Notify icon.</returns>
    NotifyIcon Execute(NotifyIconSettings notifyIconSettings);
}
