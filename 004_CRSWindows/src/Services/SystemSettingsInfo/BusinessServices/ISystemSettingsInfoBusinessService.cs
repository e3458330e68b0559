namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    /// <summary>
    /// Represents a business service for managing the regional system settings.
    /// </summary>
    public interface ISystemSettingsInfoBusinessService
    {
        /// <summary>
        /// Returns the regional system settings gathered into one object.
        /// </summary>
        RegionalSystemSettings Execute();
    }
}
