namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class Authentication
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
