// Stand-in for Patagames.Pdf's PageRotate (Patagames.Pdf package), written for this project.
namespace Patagames.Pdf.Enums
{
    /// <summary>
    /// The rotation of a rendered page.
    /// </summary>
    public enum PageRotate
    {
        /// <summary>Not rotated.</summary>
        Normal = 0,
    }
}
