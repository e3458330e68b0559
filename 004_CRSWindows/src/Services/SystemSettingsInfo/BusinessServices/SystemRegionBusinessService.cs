namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Represents a business service for retrieving system region information.
    /// </summary>
    public class SystemRegionBusinessService
        : BusinessService,
          ISystemRegionBusinessService
    {
        /// <summary>
        /// The geo friendly name.
        /// </summary>
        const int GEO_FRIENDLYNAME = 8;
        /// <summary>
        /// The language id enu.
        /// </summary>
        const int LANG_ID_ENU = 1033;
        /// <summary>
        /// The get user geo id.
        /// </summary>
        /// <param name="geoClass">
        /// The geo class.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        [DllImport("kernel32.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        static extern int GetUserGeoID(GeoClass geoClass);

        /// <summary>
        /// The get geo info.
        /// </summary>
        /// <param name="geoid">
        /// The geoid.
        /// </param>
        /// <param name="geoType">
        /// The geo type.
        /// </param>
        /// <param name="lpGeoData">
        /// The lp geo data.
        /// </param>
        /// <param name="cchData">
        /// The cch data.
        /// </param>
        /// <param name="langid">
        /// The langid.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        [DllImport("kernel32.dll")]
        static extern int GetGeoInfo(int geoid, int geoType, StringBuilder lpGeoData, int cchData, int langid);

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemRegionBusinessService"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public SystemRegionBusinessService(ILogger<SystemRegionBusinessService> logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Executes the business service to retrieve system region information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemRegionInfo"/> representing the system region information.
        /// </returns>
        public SystemRegionInfo Execute()
        {
            // Each call queries the OS again. Nothing is cached.
            return this.retrieveSystemRegionInfo();
        }

        /// <summary>
        /// Retrieves the system region information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemRegionInfo"/>.
        /// </returns>
        SystemRegionInfo retrieveSystemRegionInfo()
        {
            // The geo id is read first because the friendly-name lookup needs it.
            var geoId = this.getUserGeoId();
            var systemRegion = this.getFriendlyGeoName(geoId);

            // Id holds the raw value from the OS, not validated. Region may be empty if the name
            // lookup wrote nothing.
            var systemRegionInfo = new SystemRegionInfo()
            {
                Id = geoId,
                Region = systemRegion
            };

            return systemRegionInfo;
        }

        /// <summary>
        /// Retrieves the user's geographical ID.
        /// </summary>
        /// <returns>
        /// The user's geographical ID.
        /// </returns>
        int getUserGeoId()
        {
            // Only the nation-level id is requested. The Region class below is not used by this
            // service.
            return GetUserGeoID(GeoClass.Nation);
        }

        /// <summary>
        /// Retrieves the friendly name of a geographic region.
        /// </summary>
        /// <param name="geoId">
        /// The ID of the geographic region.
        /// </param>
        /// <returns>
        /// The friendly name of the geographic region.
        /// </returns>
        string getFriendlyGeoName(int geoId)
        {
            // 256 characters of room. cchData receives Capacity, so the API is told exactly how
            // much it may write.
            StringBuilder nation = new StringBuilder(256);
            // LANG_ID_ENU is 1033 (0x0409, English - United States). The name comes back in that
            // language whatever the user's UI language is.
            GetGeoInfo(geoId, GEO_FRIENDLYNAME, nation, nation.Capacity, LANG_ID_ENU);
            // If the call writes nothing, the result is an empty string rather than null.
            // Surrounding whitespace is removed.
            return nation.ToString().Trim();
        }

        /// <summary>
        /// Represents an enumeration of geographic classes used in the system settings.
        /// </summary>
        enum GeoClass
        {
            /// <summary>
            /// Specifies a nation geographic class.
            /// 
            /// Nation:
            /// A nation represents the highest-level geographical entity and typically refers to a country or a nation-state.
            /// It encompasses the entire area under the jurisdiction of a national government and
            /// is characterized by having its own government, laws, and often distinct cultural identities.
            /// Examples of nations include the United States, China, India, France, and Brazil.
            /// </summary>
            Nation = 16,
            /// <summary>
            /// Specifies the geographic class for a region. (Windows 7) (Unused as of Windows Vista) 
            /// 
            /// Region:
            /// In some systems, a region can denote a subdivision within a nation, such as a state, province, or territory.
            /// Regions often have their own administrative and political structures.
            /// Examples of regions include Scotland and Catalonia, which are regions within the United Kingdom and Spain, respectively.
            /// </summary>
            Region = 14
        }
    }
}
