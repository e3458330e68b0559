// Stand-in for Patagames.Pdf's FS_COLOR (Patagames.Pdf package), written for this project.
namespace Patagames.Pdf
{
    /// <summary>
    /// A colour with alpha.
    /// </summary>
    public struct FS_COLOR
    {
        internal FS_COLOR(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Opaque white.
        /// </summary>
        public static FS_COLOR White => new FS_COLOR(255, 255, 255, 255);

        internal byte A { get; }

        internal byte R { get; }

        internal byte G { get; }

        internal byte B { get; }
    }
}
