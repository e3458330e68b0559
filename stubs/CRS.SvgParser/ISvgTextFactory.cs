// Stand-in for CRS.SvgParser's ISvgTextFactory (CRS.SvgParser.dll), written for this project.
namespace CRS.SvgParser
{
    /// <summary>
    /// Gives the renderer the texts of the vehicle database.
    /// </summary>
    public interface ISvgTextFactory
    {
        /// <summary>
        /// The standard text of an id (component names) in a language.
        /// </summary>
        string GetStdText(long id, CRSLocale locale);

        /// <summary>
        /// The attention text of an id in a language.
        /// </summary>
        string GetAttText(long id, CRSLocale locale);
    }
}
