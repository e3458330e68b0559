using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.CustomSettings;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Interfaces
{
    /// <summary>
    /// Each level takes text plus params arguments. A call with no arguments passes an empty array.
    /// </summary>
    public interface ICrsLogger
    {
        void Trace(string text, params object[] args);
        void Debug(string text, params object[] args);
        void Info(string text, params object[] args);
        void Warn(string text, params object[] args);
        void Error(string text, params object[] args);
        void Fatal(string text, params object[] args);
    }

    public interface ICrsLogManager
    {
        /// <summary>
        /// CallerFilePath fills in the calling source file at compile time, so callers normally
        /// omit the argument. An explicit value overrides it.
        /// </summary>
        ICrsLogger GetLog([System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "");
    }

    /// <summary>
    /// Interface to localize/globalize the code
    /// </summary>
	public interface ILocalize
	{
        /// <summary>
        /// This function should return System.Globalization.CultureInfo.CurrentCulture
        /// </summary>
		System.Globalization.CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// This function should set the specified language as the global default language.
        /// Since this might be different for different platfroms , we have the interface to have a portable function to do so. 
        /// </summary>
		void SetLocale(System.Globalization.CultureInfo ci);

        /// <summary>
        /// This function returns the specified culture that is set as the global default language
        /// </summary>
		System.Globalization.CultureInfo GetLocale();

        /// <summary>
        /// The region code is returned as a plain string. This interface fixes no format for it.
        /// </summary>
        string GetRegionCode();
    }
}
