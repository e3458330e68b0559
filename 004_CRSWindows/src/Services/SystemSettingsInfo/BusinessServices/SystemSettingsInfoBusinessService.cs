namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using System;

    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Represents a business service for managing the regional system settings.
    /// </summary>
    public class SystemSettingsInfoBusinessService
        : BusinessService,
          ISystemSettingsInfoBusinessService
    {
        /// <summary>
        /// The _system region business service.
        /// </summary>
        readonly ISystemRegionBusinessService _systemRegionBusinessService;

        /// <summary>
        /// The _system language business service.
        /// </summary>
        readonly ISystemLanguageBusinessService _systemLanguageBusinessService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemSettingsInfoBusinessService"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <param name="systemRegionBusinessService">
        /// The system region business service.
        /// </param>
        /// <param name="systemLanguageBusinessService">
        /// The system language business service.
        /// </param>
        public SystemSettingsInfoBusinessService(
            ILogger<SystemSettingsInfoBusinessService> logger,
            ISystemRegionBusinessService systemRegionBusinessService,
            ISystemLanguageBusinessService systemLanguageBusinessService)
            : base(logger)
        {
            // Null dependencies fail at construction rather than on the first Execute call.
            this._systemRegionBusinessService = systemRegionBusinessService
                ?? throw new ArgumentNullException(nameof(systemRegionBusinessService));

            this._systemLanguageBusinessService = systemLanguageBusinessService
                ?? throw new ArgumentNullException(nameof(systemLanguageBusinessService));
        }

        /// <summary>
        /// Executes the business service to retrieve the region info and system settings.
        /// </summary>
        /// <returns>
        /// The <see cref="RegionalSystemSettings"/>.
        /// </returns>
        public RegionalSystemSettings Execute()
        {
            return this.getSystemSettings();
        }

        /// <summary>
        /// The get system settings.
        /// </summary>
        /// <returns>
        /// The <see cref="RegionalSystemSettings"/>.
        /// </returns>
        RegionalSystemSettings getSystemSettings()
        {
            // Region is read before language. The two lookups are independent, so the order only
            // matters if one throws: an exception from the region service means the language
            // service is never called.
            var systemRegionInfo = this.getSystemRegionInfo();
            var systemLanguageInfo = this.getSystemLanguageInfo();

            // No partial result is returned; either both parts are filled or an exception
            // propagates.
            var regionalSystemSettings = new RegionalSystemSettings()
            {
                LanguageInfo = systemLanguageInfo,
                RegionInfo = systemRegionInfo
            };

            return regionalSystemSettings;
        }

        /// <summary>
        /// Retrieves the system region information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemRegionInfo"/>.
        /// </returns>
        SystemRegionInfo getSystemRegionInfo()
        {
            // The result from the region service is passed through unchanged.
            var systemRegionInfo = this._systemRegionBusinessService.Execute();
            return systemRegionInfo;
        }

        /// <summary>
        /// Retrieves the system language information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemLanguageInfo"/>.
        /// </returns>
        SystemLanguageInfo getSystemLanguageInfo()
        {
            // The result from the language service is passed through unchanged.
            var systemLanguageInfo = this._systemLanguageBusinessService.Execute();
            return systemLanguageInfo;
        }
    }
}
