/*
 * Identifiers for main-menu entries, numbered 1 to 21 with no gaps, so the default value 0 never
 * names a valid item.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.StartArguments;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.Views;
using com.fennozo.CRSGlobals.Constants.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Primitives;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// Explicit values keep each number tied to its member even if the list is reordered, so stored
    /// or compared numbers keep their meaning.
    /// </summary>
    public enum MainMenuItemID
    {
        MAINMENU_ITEM_ID_CARS_VANS = 1,
        MAINMENU_ITEM_ID_TRUCKS = 2,
        MAINMENU_ITEM_ID_BUSES = 3,
        MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION = 4,
        MAINMENU_ITEM_ID_VIN_CODE_SELECTION = 5,
        MAINMENU_ITEM_ID_CRS_ID_SELECTION = 6,
        MAINMENU_ITEM_ID_OEM_ID_SELECTION = 7,
        MAINMENU_ITEM_ID_VEHICLE_FAVOURITES = 8,
        MAINMENU_ITEM_ID_DC_RESULTS = 9,
        MAINMENU_ITEM_ID_FAQ = 10,
        /// <summary>
        /// QR code selection sits at 11, after FAQ, rather than beside the other selection entries
        /// at 4 to 7.
        /// </summary>
        MAINMENU_ITEM_ID_QR_CODE_SELECTION = 11,
        MAINMENU_ITEM_ID_SPECIAL_VEHICLES = 12,
        MAINMENU_ITEM_ID_CAMPERS = 13,
        MAINMENU_ITEM_ID_MOTORS = 14,
        MAINMENU_ITEM_ID_AGRICULTURAL_VEHICLES = 15,
        MAINMENU_ITEM_ID_CONSTRUCTION_VEHICLES = 16,
        MAINMENU_ITEM_ID_VESSELS = 17,
        MAINMENU_ITEM_ID_SEARCH = 18,
        MAINMENU_ITEM_ID_TRAILERS = 19,
        MAINMENU_ITEM_ID_HANDOVER = 20, 
        MAINMENU_ITEM_ID_ENERGY_STORAGE_SYSTEMS = 21
    }
}
