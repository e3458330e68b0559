/*
 * Immutable record pairing a locale and licence code with supported countries fetched at the given
 * timestamp; equality compares the list by reference.
 */
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;

public sealed record VisSupportedCountryOfLanguage(CRSLocale Language,
    string CrsLicenseCode,
    List<VisSupportedCountry> VisSupportedCountries,
    DateTime FetchedDataTimestamp);
