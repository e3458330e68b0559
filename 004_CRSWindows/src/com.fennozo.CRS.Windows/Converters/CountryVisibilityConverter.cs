using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Data;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Converters
{
    public class CountryVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility resultType = Visibility.Collapsed;

            if (value is LPCountry && parameter is string)
            {
                string parameterString = parameter as string;
                LPCountry country = (LPCountry)value;
                switch (parameterString)
                {
                    case "UsaStates":
                        if (country.Country == CRSCountry.UNITED_STATES)
                            resultType = Visibility.Visible;
                        break;

                    case "CheColors":
                        if(country.Country == CRSCountry.SWITZERLAND || country.Country == CRSCountry.LIECHTENSTEIN)
                            resultType = Visibility.Visible;
                        break;

                    case "FinlandVehicleTypeCode":
                        if (country.Country == CRSCountry.FINLAND)
                            resultType = Visibility.Visible;
                        break;

                    case "LicensePlateRegionAustria":
                        if(country.Country == CRSCountry.AUSTRIA)
                            resultType = Visibility.Visible;
                        break;

                    case "AustralianStates":
                        if (country.Country == CRSCountry.AUSTRALIA)
                            resultType = Visibility.Visible;
                        break;
                }
            }

            return resultType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
