/*
 * Describes one licence-plate country entry for display: its country value, a name prefixed with
 * the plate code, plate and text brushes, and two length bounds. Only Country raises
 * PropertyChanged, so a bound view refreshes for that property alone. The static defaults table
 * builds its entries through the seven-argument constructor, and ToString returns the composed
 * name, so list controls show text such as "[FIN] Finland".
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models
{
    public class LPCountry : INotifyPropertyChanged
    {
        private CRSCountry _lpCountry;
        private string _lpCountryPlateCode;
        private string _lpCountryName;
        private Brush _backgroundColour;
        private Brush _textColour;
        private short _lpMinLength;
        private short _lpMaxLength;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the Country setter raises the
        /// event for "Country" without passing a string.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This setter and the other plain setters below assign the field without raising
        /// PropertyChanged.
        /// </summary>
        public Brush BackgroundColour
        {
            get => _backgroundColour;
            set => _backgroundColour = value;
        }

        public Brush TextColour
        {
            get => _textColour;
            set => _textColour = value;
        }

        /// <summary>
        /// Set from the constructor's last two arguments; the Netherlands entry in the defaults
        /// table gives 6 and 8.
        /// </summary>
        public short LpMinLength
        {
            get => _lpMinLength;
            set => _lpMinLength = value;
        }

        public short LpMaxLength
        {
            get => _lpMaxLength;
            set => _lpMaxLength = value;
        }


        public CRSCountry Country
        {
            get => _lpCountry;
            set
            {
                // The comparison means that setting the same country again raises no event.
                if (value != _lpCountry)
                {
                    _lpCountry = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter stores the given text as it is and adds no bracketed plate code, unlike the
        /// constructor.
        /// </summary>
        public string LicensePlateCountryName
        {
            get => _lpCountryName;
            set => _lpCountryName = value;
        }

        /// <summary>
        /// Keeps the name without the bracketed code, so ordering by it follows the country name
        /// rather than the plate code.
        /// </summary>
        public string CountryNameDefaultOrderByProperty { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null until a caller assigns it.
        /// </summary>
        public string LicensePlateFormatValidationRegex { get; set; }

        /// <summary>
        /// Expression-bodied, so each read builds a new list of new entries, including a new
        /// Netherlands brush; two reads never return the same instances.
        /// </summary>
        public static IReadOnlyList<LPCountry> LicensePlateCountryDefaultsList =>
        [
            new(CRSCountry.Austria, "A", Resource.COUNTRY_AUT, Brushes.White, Brushes.Black, 4, 9),
            new(CRSCountry.Belgium, "BE", Resource.COUNTRY_BEL, Brushes.White, Brushes.Red, 2, 8),
            new(CRSCountry.Switzerland, "CH", Resource.COUNTRY_CHE, Brushes.White, Brushes.Black, 2, 8),
            new(CRSCountry.Denmark, "DK", Resource.COUNTRY_DEN, Brushes.White, Brushes.Black, 2, 7),
            new(CRSCountry.Finland, "FIN", Resource.COUNTRY_FIN, Brushes.White, Brushes.Black, 3, 9),
            new(CRSCountry.FaroeIslands, "FO", Resource.COUNTRY_FRO, Brushes.White, Brushes.Black, 1, 6),
            new(CRSCountry.Germany, "D", Resource.COUNTRY_GER, Brushes.White, Brushes.Black, 3, 11),
            new(CRSCountry.Liechtenstein, "FL", Resource.COUNTRY_LIE, Brushes.White, Brushes.Black, 2, 8),
            new(CRSCountry.Netherlands, "NL", Resource.COUNTRY_NLD, new SolidColorBrush(Color.FromRgb(241, 182, 0)),
                Brushes.Black, 6, 8),
            new(CRSCountry.Norway, "N", Resource.COUNTRY_NOR, Brushes.White, Brushes.Black, 2, 7),
            new(CRSCountry.Sweden, "S", Resource.COUNTRY_SE, Brushes.White, Brushes.Black, 2, 7),
            new(CRSCountry.UnitedKingdom, "UK", Resource.COUNTRY_UK, Brushes.White, Brushes.Black, 2, 7),
            new(CRSCountry.USA, "US", Resource.COUNTRY_USA, Brushes.White, Brushes.Black, 2, 8)
        ];

        /// <summary>
        /// Leaves every field at its default: null brushes and names, zero lengths and the default
        /// country value.
        /// </summary>
        public LPCountry()
        {
        }

        public LPCountry(CRSCountry lpCountry, string countryPlateCode, string licensePlateCountryName, Brush lpColour,
            Brush txtColour, short lpMinLength, short lpMaxLength)
        {
            CountryNameDefaultOrderByProperty = licensePlateCountryName;
            _lpCountry = lpCountry;
            // For ("FIN", "Finland") this gives "[FIN] Finland"; a null or empty code leaves the
            // plain name.
            _lpCountryName = string.IsNullOrEmpty(countryPlateCode)
                ? licensePlateCountryName
                : $"[{countryPlateCode}] {licensePlateCountryName}";
            _backgroundColour = lpColour;
            _textColour = txtColour;
            _lpMinLength = lpMinLength;
            _lpMaxLength = lpMaxLength;
        }

        public override string ToString()
        {
            return _lpCountryName;
        }
    }
}
