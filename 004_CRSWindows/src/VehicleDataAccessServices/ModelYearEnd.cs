namespace VehicleDataAccessServices
{
    public partial class ModelYearEnd
    {
        public int? Month { get; set; }

        public int Year { get; set; }
    }
}
