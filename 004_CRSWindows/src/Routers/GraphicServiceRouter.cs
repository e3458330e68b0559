/*
 * Routes SVG graphic requests to the local or remote graphic service according to the current
 * DatabaseSource preference, re-evaluated on every call; it also implements IGraphicService so it
 * can stand in for one.
 */
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace com.fennozo.CRS.Windows.Routers;

public class GraphicServiceRouter : IGraphicServiceRouter, IGraphicService
{
    private readonly ICRSPreferenceService preferenceService;
    private readonly IServiceProvider serviceProvider;

    public GraphicServiceRouter(ICRSPreferenceService preferenceService, IServiceProvider serviceProvider)
    {
        this.preferenceService = preferenceService;
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Public, and unlike the data router's selector it does not initialise the local service
    /// before returning it. Any other value throws ArgumentOutOfRangeException naming
    /// "DatabaseSource".
    /// </summary>
    public IGraphicService GetGraphicService()
    {
        return preferenceService.CRSPreferences.DatabaseSource switch
        {
            Models.DatabaseSource.Local => serviceProvider.GetRequiredService<ILocalGraphicService>(),
            Models.DatabaseSource.Online => serviceProvider.GetRequiredService<IRemoteGraphicService>(),
            _ => throw new ArgumentOutOfRangeException(nameof(preferenceService.CRSPreferences.DatabaseSource))
        };
    }

    public Task<SvgLink?> GetSvg(int crsVehicleId, Dimensions dimensions, SvgMetaData svgMetaData, IProgress<string> progressStatus, CancellationToken cancellationToken)
    {
        return GetGraphicService().GetSvg(crsVehicleId, dimensions, svgMetaData, progressStatus, cancellationToken);
    }
}
