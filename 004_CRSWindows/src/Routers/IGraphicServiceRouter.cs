using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;

namespace com.fennozo.CRS.Windows.Routers;

/// <summary>
/// The <see cref="IGraphicService"/> of the database source chosen in the preferences (local or online).
/// </summary>
public interface IGraphicServiceRouter : IGraphicService
{
}
