/*
 * Shows country-specific input sections. It returns Visible when the Country of the bound
 * LPCountry belongs to the group named by the string parameter, and Collapsed otherwise, including
 * when the value is not an LPCountry or the parameter is not a string.
 */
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
                // A parameter with no case keeps the result Collapsed, so each new country section
                // needs its own case here.
                switch (parameterString)
                {
                    case "UsaStates":
                        if (country.Country == CRSCountry.USA)
                            resultType = Visibility.Visible;
                        break;

                    // This key covers two countries: either Switzerland or Liechtenstein makes the
                    // section visible.
                    case "CheColors":
                        if(country.Country == CRSCountry.Switzerland || country.Country == CRSCountry.Liechtenstein)
                            resultType = Visibility.Visible;
                        break;

                    case "FinlandVehicleTypeCode":
                        if (country.Country == CRSCountry.Finland)
                            resultType = Visibility.Visible;
                        break;

                    case "LicensePlateRegionAustria":
                        if(country.Country == CRSCountry.Austria)
                            resultType = Visibility.Visible;
                        break;

                    case "AustralianStates":
                        if (country.Country == CRSCountry.Australia)
                            resultType = Visibility.Visible;
                        break;
                }
            }

            return resultType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so the binding must be one-way.
            throw new NotImplementedException();
        }
    }
}
