/*
 * Identifies which value a popup changes; POPUP_CHANGE_UNKNOWN is zero and the default.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum PopupType
    {
        POPUP_CHANGE_UNKNOWN = 0,
        POPUP_CHANGE_COUNTRY = 1,
        POPUP_CHANGE_STATE = 2,
        POPUP_CHANGE_PLATE_COLOR = 3,
        POPUP_CHANGE_CRS_PRODUCT = 4
    }
}
