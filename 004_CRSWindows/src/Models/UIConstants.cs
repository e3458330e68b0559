/*
 * Holds shared font sizes, brand colours and default window dimensions as static fields for the
 * WPF views. The fields are mutable public statics rather than constants, so a value changed
 * anywhere at run time is seen by every later reader.
 */
using System.Windows;
using System.Windows.Media;

namespace com.fennozo.CRS.Windows.Models
{
	public static class UIConstants
	{
		/// <summary>
		/// Font sizes are doubles in WPF device-independent units of 1/96 inch, so 30.0 is about
		/// 0.31 inch.
		/// </summary>
		public static double SelectionListFontSize = 30.0;
		public static double BreadCrumbFontSize = 24.0;
		public static double DefaultLabelFontSize = 28.0;
		public static double SmallLabelFontSize = 22.0;
		public static double DefaultPickerFontSize = 28.0;
		public static double SmallPickerFontSize = 22.0;
		public static double DefaultEntryFontSize = 28.0;
		public static double SmallEntryFontSize = 22.0;
		public static double DefaultButtonFontSize = 28.0;
		public static double SmallButtonFontSize = 22.0;
		public static double ResultListGroupHeaderFontSize = 28.0;
		public static double VRSResultListGroupHeaderFontSize = 22.0;
		public static double ResultListGroupSubHeaderFontSize = 22.0;
		public static double ResultListItemDescriptionFontSize = 28.0;
		public static double DispatchCentreResultListItemDescriptionFontSize = 24.0;
		public static double ResultListItemDetailFontSize = 18.0;
        public static double FooterStatusFontSize = 14.0;
        public static double FooterExtStatusFontSize = 14.0;
        public static double FooterFontSize = 14.0;
        public static double MenuTileItemDescriptionFontSize = 20;
		public static double PopupFontSize = 28.0;
		/// <summary>
		/// Color.FromRgb sets alpha to 255, so all four brand colours are fully opaque.
		/// </summary>
		public static Color FennozoBlue = Color.FromRgb(0, 105, 179);
		public static Color FennozoRed = Color.FromRgb(227, 6, 19);
		public static Color FennozoSelectedListViewItem = Color.FromRgb(223, 236, 245);
		public static Color FennozoLightGray = Color.FromRgb(236, 237, 237);
		public static double DEFAULT_OCR_WINDOW_WIDTH = 500;
		public static double DEFAULT_OCR_WINDOW_HEIGHT = 200;
		public static double DEFAULT_NP_MASK_WIDTH = 160;
		public static double DEFAULT_NP_MASK_HEIGHT = 50;
    }
}
