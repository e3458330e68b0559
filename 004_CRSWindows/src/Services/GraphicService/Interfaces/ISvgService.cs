/*
 * Value records passed to GetSvg: the requested picture height and width, plus optional vehicle
 * details and the vehicle file version sent along with the request.
 */
using System;

namespace com.fennozo.CRS.Windows.Services.GraphicService.Interfaces
{
    public sealed record Dimensions(double Height, double Width);

    public sealed record SvgMetaData(string? RegistrationNumber,
                                     string? FuelTypeDescription,
                                     uint? WeightInKg,
                                     Version VehicleFileVersion);
}
