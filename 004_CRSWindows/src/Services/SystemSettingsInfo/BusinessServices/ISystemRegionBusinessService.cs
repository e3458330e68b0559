namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    /// <summary>
    /// Represents a business service for retrieving system region information.
    /// </summary>
    public interface ISystemRegionBusinessService
    {
        /// <summary>
        /// Returns information about the system region setting.
        /// </summary>
        SystemRegionInfo Execute();
    }
}
