namespace com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;

/// <summary>
/// Business service for checking the preconditions of notify icon in the sytem tray.
/// </summary>
public interface ICheckPreconditionNotifyIconBusinessService
{
    /// <summary>
    /// Execute.
    /// </summary>
    /// <returns>True if the notify condition is met.</returns>
    bool Execute();
}
