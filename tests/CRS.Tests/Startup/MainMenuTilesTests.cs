using System.Reflection;
using System.Runtime.CompilerServices;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using CRS.Tests.VehicleData;
using static com.fennozo.CRS.Windows.Models.MainMenuItemID;

namespace CRS.Tests.Startup;

[Collection(nameof(AppConfiguration))]
public class MainMenuTilesTests
{
    [Fact]
    public async Task MainMenuTiles_OnTheLocalDatabase_ShowTheVehicleTypesOfTheRegion()
    {
        using var setup = new VehicleDataSetup(DatabaseSource.Local);

        var tiles = await BuildTiles(setup, CRSProduct.CRS_PRODUCTID_RDW_PLUS, DBRegion.DB_REGION_EU);

        // Assert.Equal on sequences also checks the order in which the tiles are built.
        Assert.Equal(
            [MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION, MAINMENU_ITEM_ID_VIN_CODE_SELECTION, MAINMENU_ITEM_ID_DC_RESULTS, MAINMENU_ITEM_ID_SEARCH,
             MAINMENU_ITEM_ID_CARS_VANS, MAINMENU_ITEM_ID_TRUCKS, MAINMENU_ITEM_ID_BUSES, MAINMENU_ITEM_ID_MOTORS,
             MAINMENU_ITEM_ID_CRS_ID_SELECTION, MAINMENU_ITEM_ID_OEM_ID_SELECTION, MAINMENU_ITEM_ID_QR_CODE_SELECTION, MAINMENU_ITEM_ID_FAQ],
            tiles);
    }

    [Fact]
    public async Task MainMenuTiles_ForALiteEditionInAnotherRegion_ShowCarsOnlyAndNoVin()
    {
        using var setup = new VehicleDataSetup(DatabaseSource.Local);

        var tiles = await BuildTiles(setup, CRSProduct.CRS_PRODUCTID_RDW_LITE, DBRegion.DB_REGION_USA);

        Assert.Contains(MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION, tiles);
        Assert.Contains(MAINMENU_ITEM_ID_CARS_VANS, tiles);
        Assert.DoesNotContain(MAINMENU_ITEM_ID_VIN_CODE_SELECTION, tiles);
        Assert.DoesNotContain(MAINMENU_ITEM_ID_TRUCKS, tiles);
    }

    /// <summary>
    /// The tiles MainMenuViewModel builds when it loads, with no favourites and no handover forms. Its OnLoadedAsync
    /// first sets the WPF theme, and its constructor takes the WPF dialog service, neither of which runs here: the view
    /// model is made without its constructor, given the services the tile building uses, and its tile building is
    /// called as OnLoadedAsync calls it.
    /// </summary>
    private static async Task<List<MainMenuItemID>> BuildTiles(VehicleDataSetup setup, CRSProduct edition, DBRegion region)
    {
        var viewModel = (MainMenuViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainMenuViewModel));
        // Load answers an empty favourite list, and every other member returns null.
        SetField(viewModel, "_vehicleFavouriteService", Fake<ICRSVehicleFavouriteService>.Create((m, _) => m.Name == "Load" ? new VehicleListResult() : null));
        SetField(viewModel, "_dataAccessService", setup.Router);
        // The handover forms are an empty list, not null.
        SetField(viewModel, "_handoverForms", new List<FormRootNode>());
        viewModel.Preferences = new CRSPreferences { CRS_Region = region };

        // The private method is found by name. If it is renamed, GetMethod returns null and the
        // call throws NullReferenceException.
        var build = (Task)typeof(MainMenuViewModel)
            .GetMethod("CreateMainMenuItemsAsync", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(viewModel, [edition, "Images"]);
        await build;
        // The task's result type is not named here, so Result is read by reflection and cast to
        // the tile sequence.
        var tiles = (IEnumerable<MainMenuTileConfigViewModel>)build.GetType().GetProperty(nameof(Task<object>.Result)).GetValue(build);

        return tiles.Select(tile => tile.MenuID).ToList();
    }

    /// <summary>
    /// Field names must match MainMenuViewModel's private fields. A wrong name makes GetField
    /// return null and SetValue throw.
    /// </summary>
    private static void SetField(MainMenuViewModel viewModel, string name, object value)
        => typeof(MainMenuViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, value);
}
