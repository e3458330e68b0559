using com.fennozo.CRS.Windows.Models.Exceptions;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public partial class MainMenuViewModel
    {
        #region Private Methods
        /// <summary>
        /// Loads the preferences and the current activation, then builds the menu tiles for the edition and the vehicle types of the region
        /// </summary>
        private async Task OnLoadedAsync()
        {
            _logger.LogTrace($"Executing {nameof(MainMenuViewModel)}::{nameof(OnLoadedAsync)}");

            IsLoading = true;
            try
            {
                Preferences = _preferenceService.Load();
                if (Preferences is null)
                {
                    throw CRSException.Create((int)Errors.ONLOADEDASYNC_PREFERENCES_NULL_REFERENCE);
                }

                SetTheme(Preferences.DarkMode);

                var activation = _activationHelperFunctions.Activation;
                if (activation.SubscriptionInfo is null)
                {
                    int result = await activation.LoadSubscriptionInfo();
                    if (result != 0)
                    {
                        throw CRSException.Create(result);
                    }
                }

                if (await MustInstallFullDatabaseAsync(activation.SubscriptionInfo))
                {
                    _crsMediatorService.Notify("GoToDownload", null);
                    return;
                }

                try
                {
                    // The handover tile shows only when the licence has forms: they are synced here, and kept from the cache when offline.
                    await _handoverProtocolService.SyncForms();
                }
                catch (Exception sync_exception)
                {
                    _logger.LogWarning(sync_exception, "The handover forms could not be synced; the cached forms are used");
                }

                _handoverForms = _handoverProtocolService.Forms.ToList();

                var imagesFolder = Preferences.DarkMode ? Path.Combine("Images", "Dark") : "Images";
                var menuItems = await CreateMainMenuItemsAsync(activation.SubscriptionInfo.Product, imagesFolder);
                (MainMenuList, SecondaryMenuList) = SetMenuCollections(menuItems);
            }
            catch (CRSException)
            {
                throw;
            }
            catch (Exception general_exception)
            {
                throw CRSException.Create((int)Errors.ONLOADEDASYNC_GENERAL_EXCEPTION, general_exception);
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
    }
}
