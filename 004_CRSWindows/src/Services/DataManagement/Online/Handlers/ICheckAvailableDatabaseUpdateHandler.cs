namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

/// <summary>
/// Checks for available database update files.
/// </summary>
public interface ICheckAvailableDatabaseUpdateHandler : ICheckAvailableUpdateHandler
{
}
