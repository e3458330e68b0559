namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Input;

    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Represents a business service for retrieving system language information.
    /// </summary>
    public class SystemLanguageBusinessService
        : BusinessService,
          ISystemLanguageBusinessService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemLanguageBusinessService"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public SystemLanguageBusinessService(ILogger<SystemLanguageBusinessService> logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Represents a method that executes the business logic of retrieving system language information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemLanguageInfo"/> object
        /// representing the system language information.
        /// </returns>
        public SystemLanguageInfo Execute()
        {
            return this.retrieveSystemLanguageInfo();
        }

        /// <summary>
        /// Retrieves the system language information.
        /// </summary>
        /// <returns>
        /// The <see cref="SystemLanguageInfo"/> object representing the system language information.
        /// </returns>
        SystemLanguageInfo retrieveSystemLanguageInfo()
        {
            var currentSystemLanguage = this.getCurrentWindowsDisplayLanguage();

            // Id is the Windows LCID and TwoLetterISO is the ISO 639-1 code; e.g. en-GB gives
            // 2057, "en-GB" and "en".
            var systemLanguage = new SystemLanguageInfo()
            {
                Id = currentSystemLanguage.LCID,
                Language = currentSystemLanguage.EnglishName,
                Culture = currentSystemLanguage.Name,
                TwoLetterISO = currentSystemLanguage.TwoLetterISOLanguageName
            };

            return systemLanguage;
        }

        /// <summary>
        /// Gets the current Windows display language.
        /// </summary>
        /// <returns>
        /// The current Windows display language.
        /// </returns>
        CultureInfo getCurrentWindowsDisplayLanguage()
        {
            // The input language is set before the culture is read; keep this order.
            this.setDefaultInputLanguageManager();
            var currentSystemLanguage = this.getCurrentSystemLanguage();

            return currentSystemLanguage;
        }

        /// <summary>
        /// Sets the default input language manager.
        /// </summary>
        void setDefaultInputLanguageManager()
        {
            // Sets en-GB as the input language on a new DependencyObject that is not kept
            // anywhere.
            InputLanguageManager.SetInputLanguage(
                new DependencyObject(),
                CultureInfo.CreateSpecificCulture("en-GB"));
        }

        /// <summary>
        /// Retrieves the current system language.
        /// </summary>
        /// <returns>
        /// The current system language as a <see cref="CultureInfo"/> object.
        /// </returns>
        CultureInfo getCurrentSystemLanguage()
        {
            // CurrentUICulture is per thread, so the result follows the calling thread's UI
            // culture.
            return CultureInfo.CurrentUICulture;
        }
    }
}
