using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.GraphicService.Interfaces
{
    /// <summary>
    /// Result of GetSvg. Because it is a record, two links with the same Uri and VehicleFileName
    /// compare equal.
    /// </summary>
    public sealed record SvgLink(Uri Uri, string VehicleFileName);

    public interface IGraphicService
    {
        /// <summary>
        /// The RecId needed for picture request is not in global data and is derived from VehicleId and VehicleFileVersion, so this method, accepting those 2 numbers,
        /// is the one used in the method bodies. It can be called in many different jackets app wide (e.g. vehicle detail, control tester, FMC list etc.), which is
        /// why it is in one central place. The true caller knows what the vehicle file version is as per the following example: in control tester case the file version
        /// is either passed by hardcoded cabinet versions as per clients or /VehicleFile/VehicleFileVersions endpoint is called by vehicle file version service
        /// to get all versions with the most recent on top.
        ///
        /// Please be aware that old 5.37 based backup garages will have no picture for certain vehicles and repairing the database is the only available way of overcoming the issue.
        /// </summary>
        /// <param name="crsVehicleId"></param>
        /// <param name="dimensions"></param>
        /// <param name="svgMetaData"></param>
        /// <param name="progressStatus"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>
        /// Not going to bother now with the change of remote picture response as a stream. But should it be needed in the future it is the place
        /// to introduce something like required string? fileName, out string filepath, out Stream svgstream ...
        /// </returns>
        Task<SvgLink> GetSvg(int crsVehicleId, Dimensions dimensions, SvgMetaData? svgMetaData, IProgress<string> progressStatus, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Adds no members. As a separate type, it lets remote and local implementations be registered
    /// and requested apart while sharing GetSvg.
    /// </summary>
    public interface IRemoteGraphicService : IGraphicService;

    public interface ILocalGraphicService : IGraphicService
    {
        /// <summary>
        /// May be null, so callers must check it before using it as an address.
        /// </summary>
        Uri? GetEmptySvgUrl { get; }
    }
}
