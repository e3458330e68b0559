/*
 * Abstract menu entry built on the MvvmLight ViewModelBase. Its description, ID and image source
 * string are fixed at construction, and IsEnabled starts true.
 */
using GalaSoft.MvvmLight;

namespace com.fennozo.CRS.Windows.Models
{
    public abstract class MainMenuItem : ViewModelBase
    {
        protected MainMenuItem(
            string menuDescription,
            MainMenuItemID mainMenuId,
            string menuImageSourceString)
        {
            MenuDescription = menuDescription;
            MenuID = mainMenuId;
            MenuImageSourceString = menuImageSourceString;
            IsEnabled = true;
        }

        public string MenuDescription { get; }

        public MainMenuItemID MenuID { get; }

        public string MenuImageSourceString { get; }

        /// <summary>
        /// A plain auto-property, so changing it raises no PropertyChanged.
        /// </summary>
        public bool IsEnabled { get; set; }
    }
}
