/*
 * Describes a language by locale enum value, three-letter abbreviation, native full name and
 * culture code, and keeps a fixed static table of 20 such entries, one per locale.
 * GetCultureInfoByLocale is an instance method but reads only that shared table. It turns a locale
 * name into the enum value, picks the single matching entry and returns that entry's culture code.
 * If the code is blank, it returns en-US instead.
 */
using System.Collections.Generic;
using System.Linq;
using com.fennozo.CRSGlobals.Constants;

namespace com.fennozo.CRSGlobals;

public class Language
{
    private Constants.Enums.CRSLocale _languageLocale;
    private string? _languageAbbreviation;
    private string? _languageFullName;
    private string? _languageCultureInfo;

    public Constants.Enums.CRSLocale LanguageLocale
    {
        get => _languageLocale;
        set => _languageLocale = value;
    }

    public string? LanguageAbbreviation
    {
        get => _languageAbbreviation;
        set => _languageAbbreviation = value;
    }

    public string? LanguageFullName
    {
        get => _languageFullName;
        set => _languageFullName = value;
    }

    public string? LanguageCultureInfo
    {
        get => _languageCultureInfo;
        set => _languageCultureInfo = value;
    }

    private List<Language> _languageList = new List<Language>();

    /// <summary>
    /// Leaves the locale at enum value 0 and all four strings null.
    /// </summary>
    public Language()
    {
    }

    public Language(Constants.Enums.CRSLocale languageLocale, string languageAbbreviation, string languageFullName, string languageCultureInfo)
    {
        this._languageLocale = languageLocale;
        this._languageAbbreviation = languageAbbreviation;
        this._languageFullName = languageFullName;
        this._languageCultureInfo = languageCultureInfo;
    }

    /// <summary>
    /// Returns the native full name, e.g. "Deutsch" for the GER entry, and null for an instance
    /// made with the parameterless constructor.
    /// </summary>
    public override string ToString()
    {
        return _languageFullName;
    }

    public string GetCultureInfoByLocale(string locale)
    {
        // Enum.Parse matches the member name case-sensitively, e.g. "LOCALE_GER". An unknown name
        // throws ArgumentException and a null locale throws ArgumentNullException.
        Constants.Enums.CRSLocale loc = (Constants.Enums.CRSLocale)Enum.Parse(typeof (Constants.Enums.CRSLocale), locale);
        // Single needs exactly one table entry with that locale and throws
        // InvalidOperationException otherwise; a numeric string that parses to a value with no
        // entry fails here. Example: LOCALE_GER matches the Deutsch entry and yields "de-DE".
        string localeCode = LanguageList.Where(l => l.LanguageLocale == loc).Single().LanguageCultureInfo;
        // Only a null, empty or whitespace culture code falls back to en-US, and none of the 20
        // entries has one.
        if (string.IsNullOrWhiteSpace(localeCode))
        {
            localeCode = "en-US";
        }

        return localeCode;
    }

    /// <summary>
    /// Static and shared by every instance; each locale appears once, which the Single lookup in
    /// GetCultureInfoByLocale depends on.
    /// </summary>
    public static readonly IReadOnlyList<Language> LanguageList = new List<Language>
    {
        new Language(Constants.Enums.CRSLocale.LOCALE_ARA, "ARA", "العربية", "ar-AE"),
        new Language(Constants.Enums.CRSLocale.LOCALE_CZE, "CZE", "Český", "cs-CZ"),
        new Language(Constants.Enums.CRSLocale.LOCALE_DAN, "DAN", "Dansk", "da-DK"),
        new Language(Constants.Enums.CRSLocale.LOCALE_GER, "GER", "Deutsch", "de-DE"),
        new Language(Constants.Enums.CRSLocale.LOCALE_ENU, "ENU", "English", "en-US"),
        new Language(Constants.Enums.CRSLocale.LOCALE_ESP, "ESP", "Español", "es-ES"),
        new Language(Constants.Enums.CRSLocale.LOCALE_FIN, "FIN", "Suomi", "fi-FI"),
        new Language(Constants.Enums.CRSLocale.LOCALE_FRA, "FRA", "Français", "fr-FR"),
        new Language(Constants.Enums.CRSLocale.LOCALE_HEB, "HEB", "עברית", "he-IL"),
        new Language(Constants.Enums.CRSLocale.LOCALE_HRV, "HRV", "Hrvatski", "hr-HR"),
        new Language(Constants.Enums.CRSLocale.LOCALE_ITA, "ITA", "Italiano", "it-IT"),
        new Language(Constants.Enums.CRSLocale.LOCALE_HUN, "HUN", "Magyar", "hu-HU"),
        new Language(Constants.Enums.CRSLocale.LOCALE_NLD, "NLD", "Nederlands", "nl-NL"),
        new Language(Constants.Enums.CRSLocale.LOCALE_NOR, "NOR", "Norsk", "nn-NO"),
        new Language(Constants.Enums.CRSLocale.LOCALE_POL, "POL", "Polski", "pl-PL"),
        new Language(Constants.Enums.CRSLocale.LOCALE_POR, "POR", "Português", "pt-PT"),
        new Language(Constants.Enums.CRSLocale.LOCALE_RUS, "RUS", "Россию", "ru-RU"),
        new Language(Constants.Enums.CRSLocale.LOCALE_SLV, "SLV", "Slovenščina", "sl-SI"),
        new Language(Constants.Enums.CRSLocale.LOCALE_SWE, "SWE", "Svenska", "sv-SE"),
        new Language(Constants.Enums.CRSLocale.LOCALE_UKR, "UKR", "Українська", "uk-UA")
    };
}
