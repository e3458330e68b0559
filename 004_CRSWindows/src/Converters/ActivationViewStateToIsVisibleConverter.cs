/*
 * A one-way converter that returns a bool, which is true only when the bound ActivationViewState
 * equals the state named by the string converter parameter. Each activation panel can then appear
 * for exactly one view state. A value that is null or of another type, a parameter that is not a
 * string, or a key with no case all yield false. The result is a bool, not a Visibility, so the
 * binding target must accept a bool.
 */
using com.fennozo.CRS.Windows.Models;
using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Windows.Data;

namespace com.fennozo.CRS.Windows.Converters
{
    public class ActivationViewStateToIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isVisible = false;

            // A boxed ActivationViewState passes the type test, while null or any other type falls
            // through to false.
            if (value != null && value is ActivationViewState && parameter is string)
            {
                ActivationViewState? state = value as ActivationViewState?;
                string parameterString = parameter as string;

                // Keys are compared exactly and are case-sensitive, so "SubsriptionInfo" must be
                // written in that form. Some keys differ from their enum names:
                // "OfflineActivation" maps to ACTIVATION_VIEW_OFFLINE_SELECT and "SubsriptionInfo"
                // maps to ACTIVATION_VIEW_INFO.
                switch (parameterString)
                {
                    case "AppModeSelection":
                        if (state == ActivationViewState.ACTIVATION_VIEW_APP_MODE_SELECT)
                            isVisible = true;
                        break;

                    case "OnlineActivation":
                        if (state == ActivationViewState.ACTIVATION_VIEW_ONLINE_ACTIVATION)
                            isVisible = true;
                        break;

                    case "OfflineActivation":
                        if (state == ActivationViewState.ACTIVATION_VIEW_OFFLINE_SELECT)
                            isVisible = true;
                        break;

                    case "OfflineLicenseCode":
                        if (state == ActivationViewState.ACTIVATION_VIEW_OFFLINE_LICENSE_CODE)
                            isVisible = true;
                        break;

                    case "OfflineSeatActivation":
                        if (state == ActivationViewState.ACTIVATION_VIEW_OFFLINE_SEAT)
                            isVisible = true;
                        break;

                    case "OfflineSiteActivation":
                        if (state == ActivationViewState.ACTIVATION_VIEW_OFFLINE_SITE)
                            isVisible = true;
                        break;

                    case "SubsriptionInfo":
                        if (state == ActivationViewState.ACTIVATION_VIEW_INFO)
                            isVisible = true;
                        break;
                }
            }

            return isVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so bindings that use this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
