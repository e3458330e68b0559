namespace VehicleDataAccessServices
{
    public partial class ModelYearStart
    {
        public int Month { get; set; }

        public int Year { get; set; }
    }
}
