/*
 * Pairs a country enum value with a display name and supplies a fixed list of fourteen such pairs
 * for selection lists. The parameterless constructor builds that list at once. The two-argument
 * constructor builds a single entry and leaves the list null, and reading CRSCountryList on such
 * an entry builds a fresh copy lazily. ToString returns the display name, so a control that shows
 * items by their string form shows the name.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Fennozo.Resources.Windows;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models
{
    public class SelectableCountry
    {
        private CRSCountry _crsCountry;

        private string _crsCountryName;

        /// <summary>
        /// Stays null for entries made with the two-argument constructor. If that constructor built
        /// the list too, each of the fourteen entries would build fourteen more, and construction
        /// would never end.
        /// </summary>
        private List<SelectableCountry> _crsCountryList;

        public CRSCountry Country
        {
            get { return _crsCountry; }
            set { _crsCountry = value; }
        }

        public string LicensePlateCountryName
        {
            get { return _crsCountryName; }
            set { _crsCountryName = value; }
        }

        public List<SelectableCountry> CRSCountryList
        {
            get
            {
                // The list is built on first read, so assigning null through the setter causes a
                // new list to be built on the next read.
                if (_crsCountryList is null)
                {
                    createCountryList();
                }
                return _crsCountryList;
            }
            set { _crsCountryList = value; }
        }

        private void createCountryList()
        {
            // Each call replaces the list with new entry objects, so entries handed out earlier
            // are not the same instances as those in the new list; list order is the order of the
            // Add calls below.
            _crsCountryList = new List<SelectableCountry>();
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Netherlands, Resource.COUNTRY_NLD));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.UnitedKingdom, Resource.COUNTRY_UK));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Sweden, Resource.COUNTRY_SE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Denmark, Resource.COUNTRY_DEN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Germany, Resource.COUNTRY_GER));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Norway, Resource.COUNTRY_NOR));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.USA, Resource.COUNTRY_USA));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Canada, Resource.COUNTRY_CAN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Belgium, Resource.COUNTRY_BEL));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Switzerland, Resource.COUNTRY_CHE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Liechtenstein, Resource.COUNTRY_LIE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Austria, Resource.COUNTRY_AUT));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.Finland, Resource.COUNTRY_FIN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.FaroeIslands, Resource.COUNTRY_FRO));
        }

        public SelectableCountry()
        {
            createCountryList();
        }

        public SelectableCountry(CRSCountry crsCountry, string fullName)
        {
            _crsCountry = crsCountry;
            _crsCountryName = fullName;
        }

        public override string ToString()
        {
            // Null for an instance made with the parameterless constructor, since that path never
            // sets the name.
            return _crsCountryName;
        }
    }
}
