/*
 * Maps the DataUpdateMode of a bound DataUpdateModel to a Visibility. The string parameter names
 * either a mode ("startup", "scheduled", "manual") or its negation ("notstartup", "notscheduled",
 * "notmanual"). Convert handles the null case, and ShouldShow compares the mode with the key. A
 * null model, a parameter that is not a string, or an unknown key all give Collapsed.
 */
using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Data;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.Converters
{
    public class DataUpdateModelToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility ret = Visibility.Collapsed;
            // The direct cast lets null through as null, but a value of any other type throws
            // InvalidCastException.
            DataUpdateModel dataUpdateModel = (DataUpdateModel)value;
            if (dataUpdateModel != null)
            {
                if (this.ShouldShow(dataUpdateModel, parameter))
                {
                    ret = Visibility.Visible;
                }
                else
                {
                    ret = Visibility.Collapsed;
                }
            } 
            else
            {
                ret = Visibility.Collapsed;
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so the binding must be one-way.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns true only when the parameter is one of the six known keys and the model's mode
        /// satisfies it. Every other case returns false.
        /// </summary>
        private bool ShouldShow(DataUpdateModel dataUpdateModel, object parameter)
        {
            if (parameter is string)
            {
                bool ret = false;

                string param = parameter as string;
                if (param != null) {
                    // Keys are compared exactly and are case-sensitive. For example, "Manual" has
                    // no case here and yields false.
                    switch (param)
                    {
                        case "startup":
                            if (dataUpdateModel.DataUpdateMode == DataUpdateMode.Startup)
                                ret = true;
                            break;

                        case "scheduled":
                            if (dataUpdateModel.DataUpdateMode == DataUpdateMode.Scheduled)
                                ret = true;
                            break;

                        case "manual":
                            if (dataUpdateModel.DataUpdateMode == DataUpdateMode.Manually)
                                ret = true;
                            break;

                        // A negated key is true for every mode except the one it names. For a
                        // Scheduled model, "notstartup" gives true (Visible) and "notscheduled"
                        // gives false (Collapsed).
                        case "notstartup":
                            if (dataUpdateModel.DataUpdateMode != DataUpdateMode.Startup)
                                ret = true;
                            break;

                        case "notscheduled":
                            if (dataUpdateModel.DataUpdateMode != DataUpdateMode.Scheduled)
                                ret = true;
                            break;

                        case "notmanual":
                            if (dataUpdateModel.DataUpdateMode != DataUpdateMode.Manually)
                                ret = true;
                            break;

                    }
                }

                return ret;
            }
            
            return false;
        }
    }
}
