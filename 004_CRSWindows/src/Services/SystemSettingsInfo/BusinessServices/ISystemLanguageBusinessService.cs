namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    /// <summary>
    /// Represents a business service for retrieving system language information.
    /// </summary>
    public interface ISystemLanguageBusinessService
    {
        /// <summary>
        /// Returns details of the current UI language.
        /// </summary>
        SystemLanguageInfo Execute();
    }
}
