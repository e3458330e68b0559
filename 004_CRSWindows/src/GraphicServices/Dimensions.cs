namespace GraphicServices
{
    /// <summary>
    /// The size of a requested rescue sheet
    /// </summary>
    public partial class Dimensions
    {
        public double Height { get; set; }

        public double Width { get; set; }
    }
}
