namespace VehicleDataAccessServices
{
    public partial class ModelYears
    {
        public ModelYearStart Start { get; set; }

        public ModelYearEnd End { get; set; }

        public string UkIdentifier { get; set; }
    }
}
