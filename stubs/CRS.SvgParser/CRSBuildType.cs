// Stand-in for CRS.SvgParser's CRSBuildType (CRS.SvgParser.dll), written for this project.
namespace CRS.SvgParser
{
    /// <summary>
    /// The program the renderer works for.
    /// </summary>
    public enum CRSBuildType
    {
        CRSBUILD_TYPE_CRS6,
    }
}
