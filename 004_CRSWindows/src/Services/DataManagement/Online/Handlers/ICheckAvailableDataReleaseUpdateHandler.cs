namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers
{
    /// <summary>
    /// Checks for an available full data release.
    /// </summary>
    public interface ICheckAvailableDataReleaseUpdateHandler : ICheckAvailableUpdateHandler
    {
    }
}
