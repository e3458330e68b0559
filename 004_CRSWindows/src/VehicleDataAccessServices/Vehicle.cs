namespace VehicleDataAccessServices
{
    public partial class Vehicle
    {
        public int CrsId { get; set; }

        public int Region { get; set; }

        public int VehicleType { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public string ModelInfo { get; set; }

        public string ExtraModelInfo { get; set; }

        public string BodyStyle { get; set; }

        public string BodyStyleInfo { get; set; }

        public string RooftopType { get; set; }

        public ModelYears ModelYears { get; set; }

        public bool IsAuthorizedForRescueSheet { get; set; }
    }
}
