/*
 * Builds the main menu tile view models for a product edition. The public GetTiles reads the saved
 * tile configurations and the dark-mode flag from the preferences, then passes them to a private
 * iterator that yields tiles in a fixed order. Which optional tiles appear depends on whether the
 * edition is in each of the three edition arrays. Each tile's rank comes from the matching saved
 * configuration and defaults to Primary. Image paths switch to a dark subfolder when dark mode is
 * on. Because the result is lazy, every enumeration creates new view model instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Fennozo.Resources.Windows;

namespace com.fennozo.CRS.Windows.ViewModels;

public static class MenuTilesService
{
    /// <summary>
    /// Editions that get the license plate selection tile. RDW_PLUS and RDW_PLUS_LITE are also in
    /// the VIN list, so those two editions show both selection tiles.
    /// </summary>
    private static readonly CRSProduct[] licensePlateCrsEditions = { CRSProduct.CRS_PRODUCTID_RDW, CRSProduct.CRS_PRODUCTID_RDW_LITE, CRSProduct.CRS_PRODUCTID_RDW_RSA, CRSProduct.CRS_PRODUCTID_RDW_PLUS, CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE };

    private static readonly CRSProduct[] vinCodeCrsEditions =
    [
        CRSProduct.CRS_PRODUCTID_VIN,
        CRSProduct.CRS_PRODUCTID_VIN_LITE,
        CRSProduct.CRS_PRODUCTID_RDW_PLUS,
        CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE
    ];

    /// <summary>
    /// Editions that get the ten extra vehicle category tiles, from trucks to energy storage
    /// systems. RDW_PLUS_LITE is not listed here, so it gets both selection tiles but only cars and
    /// vans.
    /// </summary>
    private static readonly CRSProduct[] allVehicleCategoryCrsEditions =
    [
        CRSProduct.CRS_PRODUCTID_STD_FULL,
        CRSProduct.CRS_PRODUCTID_STD_RSA,
        CRSProduct.CRS_PRODUCTID_RDW,
        CRSProduct.CRS_PRODUCTID_RDW_RSA,
        CRSProduct.CRS_PRODUCTID_RDW_PLUS,
        CRSProduct.CRS_PRODUCTID_VIN
    ];

    public static IEnumerable<MainMenuTileConfigViewModel> GetTiles(CRSPreferences preferences, CRSProduct crsEdition, Action<MainMenuTileConfigViewModel>? onRankChange = null)
    {
        // The preferences properties are read here, at call time, so a null preferences object
        // fails at once. The iterator below only runs when the result is enumerated.
        return GetTiles(preferences.MainMenuTiles, preferences.DarkMode, crsEdition, onRankChange);
    }
    /// <summary>
    /// Yields tiles in a fixed order. For example, RDW_PLUS yields 21 tiles: license plate, VIN,
    /// the results list, search, favourites, cars and vans, ten categories and five trailing tiles.
    /// An edition in none of the arrays yields only the 9 unconditional tiles.
    /// </summary>
    private static IEnumerable<MainMenuTileConfigViewModel> GetTiles(IReadOnlyCollection<MainMenuTileConfiguration>? menuTileConfigs, bool isInDarkMode, CRSProduct crsEdition, Action<MainMenuTileConfigViewModel>? onRankChange)
    {
        if (licensePlateCrsEditions.Contains(crsEdition))
        {
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION, Resource.MENU_ITEM_LICENSE_SELECTION, "licenseplate.png");
        }

        if (vinCodeCrsEditions.Contains(crsEdition))
        {
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_VIN_CODE_SELECTION, Resource.MENU_ITEM_VINCODE_SELECTION, "vin.png");
        }

        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_DC_RESULTS, Resource.MENU_ITEM_SHARED_VEHICLE_RESULTS_LIST, "dcResults.png");

        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_SEARCH, Resource.MENU_ITEM_SEARCH, "search.png");
        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_VEHICLE_FAVOURITES, Resource.MENU_ITEM_VEHICLE_FAVOURITES, "vehiclelist.png");
        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_CARS_VANS, Resource.MENU_ITEM_CARS_VANS, "car.png");

        if (allVehicleCategoryCrsEditions.Contains(crsEdition))
        {
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_TRUCKS, Resource.MENU_ITEM_TRUCKS, "truck.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_BUSES, Resource.MENU_ITEM_BUSES, "bus.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_SPECIAL_VEHICLES, Resource.MENU_ITEM_SPECIAL_VEHICLES, "special.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_MOTORS, Resource.MENU_ITEM_MOTORS, "motor.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_CAMPERS, Resource.MENU_ITEM_CAMPERS, "camper.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_AGRICULTURAL_VEHICLES, Resource.MENU_ITEM_AGRICULTURAL_VEHICLES, "tractor.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_CONSTRUCTION_VEHICLES, Resource.MENU_ITEM_CONSTRUCTION_VEHICLES, "constructionVehicle.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_VESSELS, Resource.MENU_ITEM_VESSELS, "vessel.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_TRAILERS, Resource.MENU_ITEM_TRAILERS, "trailer.png");
            yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_ENERGY_STORAGE_SYSTEMS, Resource.MENU_ITEM_ENERGY_STORAGE_SYSTEMS, "energystoragesystems.png");
        }

        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_CRS_ID_SELECTION, Resource.MENU_ITEM_CRS_ID_SELECTION, "crsID.png");

        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_OEM_ID_SELECTION, Resource.MENU_ITEM_OEM_ID_SELECTION, "oemID.png");
        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_QR_CODE_SELECTION, Resource.MENU_ITEM_QRCODE_SELECTION, "qr.png");
        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_HANDOVER, "Handover Protocol", "handover.png");
        yield return CreateTile(MainMenuItemID.MAINMENU_ITEM_ID_FAQ, Resource.MENU_ITEM_FAQ, "faq.png");

        // Puts a leading directory separator in front so the path is rooted. For example, car.png
        // becomes \Images\Dark\car.png in dark mode on Windows and \Images\car.png otherwise.
        string GetImagePath (in string imageNameWithExtension) => Path.Combine(Path.DirectorySeparatorChar.ToString(), isInDarkMode ? Path.Combine("Images", "Dark") : "Images", imageNameWithExtension);

        MainMenuTileConfigViewModel CreateTile(MainMenuItemID mainMenuItemId, string titleResource, string imageName)
        {
            // A null configuration list, or no matching entry, falls back to Primary. If several
            // configurations share an id, the first one wins.
            var preferencesTileConfig = menuTileConfigs?.FirstOrDefault(preferencesTileConfig => preferencesTileConfig.MainMenuItemId == mainMenuItemId);
            var rank = preferencesTileConfig?.MainMenuTileRank ?? MainMenuTileRank.Primary;

            // onRankChange may be null and is passed unchanged to every tile.
            return new MainMenuTileConfigViewModel(mainMenuItemId, titleResource, GetImagePath(imageName), rank, onRankChange);
        }
    }
}
