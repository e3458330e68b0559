/*
 * Pairs a country enum value with a display name and provides a static read-only list of nine
 * defaults for selection. ToString returns the name, so controls that show items by their string
 * form display it. The parameterless constructor leaves the name null and the country at the
 * enum's default value.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Fennozo.Resources.Windows;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models
{
    public class VinCountry
	{
        /// <summary>
        /// Built once, when the type is first initialised. The resource strings are read at that
        /// moment, and the array cannot change length, but each entry's properties can still be
        /// set.
        /// </summary>
        public static readonly IReadOnlyList<VinCountry> LicensePlateCountryDefaultsList = new[]
{
    new VinCountry(CRSCountry.USA, Resource.COUNTRY_USA),
    new VinCountry(CRSCountry.UnitedKingdom, Resource.COUNTRY_UK),
    new VinCountry(CRSCountry.Sweden, Resource.COUNTRY_SE),
    new VinCountry(CRSCountry.Norway, Resource.COUNTRY_NOR),
    new VinCountry(CRSCountry.Netherlands, Resource.COUNTRY_NLD),
    new VinCountry(CRSCountry.Germany, Resource.COUNTRY_GER),
    new VinCountry(CRSCountry.Finland, Resource.COUNTRY_FIN),
    new VinCountry(CRSCountry.Denmark, Resource.COUNTRY_DEN),
    new VinCountry(CRSCountry.Canada, Resource.COUNTRY_CAN)
};

        private CRSCountry _vinCountry;

		private string _vinCountryName;

		public CRSCountry Country
		{
			get { return _vinCountry; }
			set { _vinCountry = value; }
		}

		public string VinCountryName
        {
			get { return _vinCountryName; }
			set { _vinCountryName = value; }
		}

		public VinCountry()
		{
		}

		public VinCountry(CRSCountry vinCountry, string vinName)
		{
			_vinCountry = vinCountry;
			_vinCountryName = vinName;
		}

		public override string ToString()
		{
			return _vinCountryName;
		}
	}
}
