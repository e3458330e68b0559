/*
 * Provides one shared instance that looks up localized strings in the application's resource set
 * for a culture that can be changed later. The first GetInstance call fixes the instance; later
 * calls ignore their culture argument, so UpdateCulture is how the language is switched.
 */
using System;
using System.Globalization;
using System.Resources;

namespace com.fennozo.CRS.Windows.Services
{
    public class TranslationService
    {
        private static TranslationService _instance;
        private static ResourceManager _resourceManager;
        private CultureInfo _currentCulture;

        private TranslationService(CultureInfo cultureInfo)
        {
            if (cultureInfo == null) { throw new ArgumentNullException(nameof(cultureInfo)); }

            _currentCulture = cultureInfo;
            _resourceManager = new ResourceManager(typeof(global::CRS.Fennozo.Resources.Windows.Resource));
        }

        public static TranslationService GetInstance(CultureInfo cultureInfo)
        {
            return _instance ?? (_instance = new TranslationService(cultureInfo));
        }

        public void UpdateCulture(CultureInfo info)
        {
            _currentCulture = info;
        }

        public string GetTranslation(string key) => _resourceManager.GetString(key, _currentCulture);
    }
}
