using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Fennozo.Resources.Windows;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models
{
    public class SelectableCountry
    {
        private CRSCountry _crsCountry;

        private string _crsCountryName;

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
            _crsCountryList = new List<SelectableCountry>();
            _crsCountryList.Add(new SelectableCountry(CRSCountry.NL, Resource.COUNTRY_NLD));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.GBR, Resource.COUNTRY_UK));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.SWE, Resource.COUNTRY_SE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.DEN, Resource.COUNTRY_DEN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.GER, Resource.COUNTRY_GER));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.NOR, Resource.COUNTRY_NOR));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.USA, Resource.COUNTRY_USA));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.CAN, Resource.COUNTRY_CAN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.BEL, Resource.COUNTRY_BEL));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.CHE, Resource.COUNTRY_CHE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.LIE, Resource.COUNTRY_LIE));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.AUT, Resource.COUNTRY_AUT));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.FIN, Resource.COUNTRY_FIN));
            _crsCountryList.Add(new SelectableCountry(CRSCountry.FRO, Resource.COUNTRY_FRO));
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
            return _crsCountryName;
        }
    }
}
