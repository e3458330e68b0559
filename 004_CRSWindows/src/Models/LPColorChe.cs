using System.Windows.Media;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// A colour of Swiss (and Liechtenstein) licence plates, as the plate request names it, and the list of all of them.
    /// </summary>
    public class LPColorChe
    {
        public string LpCheColorName { get; }

        public CheColorCode LpCheColorCode { get; }

        /// <summary>The colour of the plate's characters: black on white plates, white on green and blue ones.</summary>
        public Brush LpTextColor => LpCheColorCode == CheColorCode.WHITE ? Brushes.Black : Brushes.White;

        /// <summary>The colour of the plate.</summary>
        public Brush LpBackgroundcolor => LpCheColorCode switch
        {
            CheColorCode.GREEN => Brushes.Green,
            CheColorCode.BLUE => Brushes.Blue,
            _ => Brushes.White,
        };

        /// <summary>
        /// Filled only by the parameterless constructor. Instances made with a code and name keep
        /// it empty.
        /// </summary>
        public List<LPColorChe> LicensePlateCheColorList { get; } = new();

        /// <summary>
        /// This instance has no name, so its ToString returns null. It only serves to hold the
        /// choice list.
        /// </summary>
        public LPColorChe()
        {
            LicensePlateCheColorList.Add(new LPColorChe(CheColorCode.WHITE, Resource.LP_CHE_COLOR_WHITE));
            LicensePlateCheColorList.Add(new LPColorChe(CheColorCode.GREEN, Resource.LP_CHE_COLOR_GREEN));
            LicensePlateCheColorList.Add(new LPColorChe(CheColorCode.BLUE, Resource.LP_CHE_COLOR_BLUE));
        }

        /// <summary>
        /// Must not fill the list: the parameterless constructor calls this one for each entry, so
        /// filling it here would recurse.
        /// </summary>
        public LPColorChe(CheColorCode code, string name)
        {
            LpCheColorCode = code;
            LpCheColorName = name;
        }

        public override string ToString()
        {
            return LpCheColorName;
        }
    }
}
