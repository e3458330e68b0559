using com.fennozo.BriviDex.Models.VRSReply;
using CRS.Fennozo.Resources.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ResultInfo = com.fennozo.BriviDex.Models.VRSReply.ResultInfo;

namespace com.fennozo.CRS.Windows.HelperFunctions {

    public static class VRSHelperFunctions {

        /// <summary>
        /// Converts the gaseous fuel type code to a string that lets the user look up what fuel type is used to operate the vehicle.
        /// </summary>
        /// <param name="fuelCode">Letter code referring to a gas type.</param>
        /// <returns>Fuel type description.</returns>
        public static string GasFuelTypeCodeToString( string fuelCode = null ) =>
            fuelCode switch {
                "G" => "LPG",
                "H" => "CNG",
                "C" => "LNG",
                _   => $"LPG/CNG/LNG"
            };

        /// <summary>
        /// Generate a warning to the user if <see cref="VehicleResult"/> contains results from the <see cref=" ResultType.AFTERMARKET_GAS_INSTALLATION_PRESENTT"/> example. 
        /// </summary>
        /// <param name="aftermarketGasInstallationVehicles">Vehicles where the <see cref="VehicleResult.ResultResultType"/> is <see cref="ResultType.AFTERMARKET_GAS_INSTALLATION_PRESENTT"/></param>
        /// <returns>Warning message for the VRS test report "Ev. gas installation.</returns>
        public static string GenerateAfterMarketGasInstallationPresentWarning(
            IEnumerable<VehicleResult> aftermarketGasInstallationVehicles ) {

            // Vehicles without alternative fuel info are skipped. The query is lazy, so Any and
            // the Select below each enumerate the source again.
            IEnumerable<ResultInfo> resultInfos = aftermarketGasInstallationVehicles 
                .Select( vehicleResult => vehicleResult.AlterativeFuelTypeResultInfo )
                .Where( resultInfo => resultInfo != null );

            // When no vehicle has fuel info, a single generic description is used. A null or
            // unrecognized code maps to the combined "LPG/CNG/LNG" text.
            IEnumerable<string> fuelTypeDescriptions = !resultInfos.Any()
                ? new[] { GasFuelTypeCodeToString() }
                : resultInfos.Select( resultInfo => GasFuelTypeCodeToString( resultInfo.ResultInfoDescription ) );

            // Each description becomes one formatted line ending in a newline. For example, codes
            // "G" and "X" give two lines, one for LPG and one for LPG/CNG/LNG. An empty input
            // still yields one line.
            return fuelTypeDescriptions
                .Aggregate(
                    new StringBuilder(),
                    ( stringBuilder, fuelTypeDescription ) =>
                        stringBuilder.AppendLine(
                            string.Format( Resource.MESSAGE_VRS_REQUEST_AFTERMARKET_GAS_INSTALLATION_PRESENT,
                                          fuelTypeDescription ) ) )
                .ToString();
        }
    }
}
