// Stand-in for Patagames.Pdf's RenderFlags (Patagames.Pdf package), written for this project.
namespace Patagames.Pdf.Enums
{
    /// <summary>
    /// Options of page rendering.
    /// </summary>
    [Flags]
    public enum RenderFlags
    {
        /// <summary>Render the page's annotations too.</summary>
        FPDF_ANNOT = 0x01,
    }
}
