using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    /// <summary>
    /// Inherits ALogger and error logging from IGlobalHelperFunctions. The two client factories
    /// differ in where their settings come from. Initialise takes the country to prepare.
    /// </summary>
    public interface IBriviDexHelperFunctions : IGlobalHelperFunctions
    {     
        /// <summary>
        /// Creates a new default modiv client which uses all settings from config.txt or app settings
        /// </summary>
        BriviDexClient CreateDefaultBriviDexClient();

        /// <summary>
        /// Creates a new modiv client with using preferences
        /// </summary>
        BriviDexClient CreateBriviDexClient();

        /// <summary>
        /// Initialize the model vrs helper for the selected country
        /// </summary>
        void Initialise(CRSCountry country);
    }
}
