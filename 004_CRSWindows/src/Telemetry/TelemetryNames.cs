/*
 * Turns page and feature identifiers into a small fixed set of lowercase labels, so reported names
 * stay within a known vocabulary. Three read-only tables drive it: screens to labels, features to
 * labels, and entry pages to the feature they open. Each lookup goes through TryGetValue with a
 * fallback, so an identifier missing from its table never throws. ScreenName and FeatureName
 * return "other" in that case, and FeatureOpenedBy returns null.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Telemetry;

// Bounded names for screens and features; anything unmapped reports as "other".
internal static class TelemetryNames
{
    /// <summary>
    /// This one fallback serves both ScreenName and FeatureName, so an unmapped screen and an
    /// unmapped feature report the same text.
    /// </summary>
    public const string Other = "other";

    /// <summary>
    /// Any page not listed here reports as "other". The indexer-style initializer keeps the last
    /// value for a repeated key rather than throwing. Labels are not unique across tables:
    /// favourites, settings, download, main_menu_editor and shared_vehicle_results also appear in
    /// Features, so the label alone does not tell a screen from a feature.
    /// </summary>
    private static readonly IReadOnlyDictionary<PageViewModelID, string> Screens =
        new Dictionary<PageViewModelID, string>
        {
            [PageViewModelID.STARTUP_VIEWMODEL] = "startup",
            [PageViewModelID.MAIN_MENU_VIEWMODEL] = "main_menu",
            [PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL] = "main_menu_editor",
            [PageViewModelID.SETTINGS_VIEWMODEL] = "settings",
            [PageViewModelID.CONTACT_VIEWMODEL] = "contact",
            [PageViewModelID.MANAGEMENT_VIEWMODEL] = "management",
            [PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL] = "update_management",
            [PageViewModelID.DOWNLOAD_VIEWMODEL] = "download",

            // The vehicle-lookup panel: which question is being asked, and how it was entered.
            [PageViewModelID.LICENCE_PLATE_SELECTION] = "licence_plate_lookup",
            [PageViewModelID.VINCODE_SELECTION_VIEWMODEL] = "vin_lookup",
            [PageViewModelID.QRCODE_SELECTION_VIEWMODEL] = "qr_code_lookup",
            [PageViewModelID.OCR_VIEWMODEL] = "ocr_lookup",
            [PageViewModelID.VIN_OCR_SCANNER_VIEWMODEL] = "vin_ocr_lookup",
            [PageViewModelID.BAR_CODE_SCANNER_VIEWMODEL] = "barcode_lookup",
            [PageViewModelID.CRSID_SELECTION_VIEWMODEL] = "crs_id_lookup",
            [PageViewModelID.OEMID_SELECTION_VIEWMODEL] = "oem_id_lookup",
            [PageViewModelID.MANUAL_SELECTION_VIEWMODEL] = "make_model_lookup",
            [PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL] = "favourites",

            [PageViewModelID.SEARCH_VIEWMODEL] = "vehicle_lookup",

            [PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL] = "shared_vehicle_results",
            [PageViewModelID.VRS_RESULT_VIEWMODEL] = "registration_result",
            [PageViewModelID.VIEW_DOCUMENT_VIEWMODEL] = "document_viewer",
            [PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL] = "vehicle_graphic",

            // Handover, split per form.
            [PageViewModelID.HANDOVER_OVERVIEW_VIEWMODEL] = "handover_overview",
            [PageViewModelID.HANDOVER_FORM_VIEWMODEL] = "handover_form",
            [PageViewModelID.HANDOVER_SUBMITTED_FORMS_OVERVIEW_VIEWMODEL] = "handover_submitted_overview",
            [PageViewModelID.HANDOVER_SUBMITTED_FORM_VIEWMODEL] = "handover_submitted_form",

            [PageViewModelID.LICENCE_MANAGEMENT_VIEWMODEL] = "licence_management",

            // The screens where someone enters the service, or is asked to tend to it.
            [PageViewModelID.LICENCE_TYPE_SELECTION_VIEWMODEL] = "licence_type_selection",
            [PageViewModelID.APPMODE_SELECTION_VIEWMODEL] = "app_mode_selection",
            [PageViewModelID.CONNECTION_STATE_SELECTION_VIEWMODEL] = "connection_state_selection",
            [PageViewModelID.ONLINE_ACTIVATION_VIEWMODEL] = "online_activation",
            [PageViewModelID.OFFLINE_SINGLESEAT_ACTIVATION_VIEWMODEL] = "offline_activation",
            [PageViewModelID.OFFLINE_RENEWAL_SINGLESEAT_VIEWMODEL] = "offline_renewal",
            [PageViewModelID.ACTIVATION_SUCCESSFUL_VIEWMODEL] = "activation_successful",
            [PageViewModelID.ACTIVATION_FAILURE_VIEWMODEL] = "activation_failure",
            [PageViewModelID.RENEWAL_SUCCESSFUL_VIEWMODEL] = "renewal_successful",
            [PageViewModelID.RENEWAL_FAILURE_VIEWMODEL] = "renewal_failure",
            [PageViewModelID.REGISTERED_DATA_VIEWMODEL] = "received_data",
            [PageViewModelID.UNSUBSCRIBE_VIEWMODEL] = "unsubscribe",
            [PageViewModelID.UNSUBSCRIBE_FAILURE_VIEWMODEL] = "unsubscribe_failure"
        };

    /// <summary>
    /// Each label here equals the screen label of the page that opens the feature in
    /// FeatureScreens, except HandoverProtocol, whose page reports as handover_overview.
    /// </summary>
    private static readonly IReadOnlyDictionary<CrsFeature, string> Features =
        new Dictionary<CrsFeature, string>
        {
            [CrsFeature.SharedVehicleResults] = "shared_vehicle_results",
            [CrsFeature.HandoverProtocol] = "handover_protocol",
            [CrsFeature.Favourites] = "favourites",
            [CrsFeature.Settings] = "settings",
            [CrsFeature.Download] = "download",
            [CrsFeature.MainMenuEditor] = "main_menu_editor"
        };

    /// <summary>
    /// Only these six entry pages map to a feature. Deeper pages such as HANDOVER_FORM_VIEWMODEL
    /// return null from FeatureOpenedBy, so only the overview page identifies the handover feature.
    /// </summary>
    private static readonly IReadOnlyDictionary<PageViewModelID, CrsFeature> FeatureScreens =
        new Dictionary<PageViewModelID, CrsFeature>
        {
            // The page is the feature's door.
            [PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL] = CrsFeature.SharedVehicleResults,
            [PageViewModelID.HANDOVER_OVERVIEW_VIEWMODEL] = CrsFeature.HandoverProtocol,
            [PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL] = CrsFeature.Favourites,
            [PageViewModelID.SETTINGS_VIEWMODEL] = CrsFeature.Settings,
            [PageViewModelID.DOWNLOAD_VIEWMODEL] = CrsFeature.Download,
            [PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL] = CrsFeature.MainMenuEditor
        };

    /// <summary>
    /// This returns null when the page opens no feature. For example, SEARCH_VIEWMODEL gives null
    /// and DOWNLOAD_VIEWMODEL gives CrsFeature.Download.
    /// </summary>
    public static CrsFeature? FeatureOpenedBy(PageViewModelID page)
        => FeatureScreens.TryGetValue(page, out var feature) ? feature : null;

    /// <summary>
    /// For example, MAIN_MENU_VIEWMODEL gives "main_menu", and a page with no entry gives "other".
    /// </summary>
    public static string ScreenName(PageViewModelID page)
        => Screens.TryGetValue(page, out var name) ? name : Other;

    /// <summary>
    /// A feature with no entry gives "other", and so does an undefined enum value cast from an
    /// integer.
    /// </summary>
    public static string FeatureName(CrsFeature feature)
        => Features.TryGetValue(feature, out var name) ? name : Other;
}
