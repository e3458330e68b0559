/*
 * Codes nine vehicle types from 0 to 8, each with an explicit value.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum FinlandVehicleTypeCode
{
    /// <summary>
    /// Unspecified is 0, so an unset FinlandVehicleTypeCode reads as this member.
    /// </summary>
    Unspecified               = 0,
    Moped                     = 1,
    Car                       = 2,
    MotorCycle                = 3,
    TractorOrMobileMachinery  = 4,
    AllTerrainVehicle         = 5,
    Trailer                   = 6,
    TransferPermitNumber      = 7,
    ExportRegistration        = 8,
}
