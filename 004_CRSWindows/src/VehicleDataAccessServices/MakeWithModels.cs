namespace VehicleDataAccessServices
{
    public partial class MakeWithModels
    {
        public string Make { get; set; }

        public ICollection<ModelWithVehicleType> Models { get; set; }
    }
}
