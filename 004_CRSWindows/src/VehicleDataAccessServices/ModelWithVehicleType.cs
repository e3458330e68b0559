namespace VehicleDataAccessServices
{
    public partial class ModelWithVehicleType
    {
        public string Model { get; set; }

        public int VehicleType { get; set; }
    }
}
