namespace GraphicServices
{
    /// <summary>
    /// The vehicle, the size and the registration data of a requested rescue sheet
    /// </summary>
    public partial class GraphicRequest
    {
        public int RecId { get; set; }

        public Dimensions Dimensions { get; set; }

        public PrefersColorScheme PrefersColorScheme { get; set; }

        public BrowserType BrowserType { get; set; }

        public string RegistrationNumber { get; set; }

        public string FuelTypeDescription { get; set; }

        public int? WeightInKg { get; set; }
    }
}
