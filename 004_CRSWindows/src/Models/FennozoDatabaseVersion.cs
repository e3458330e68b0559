/*
 * Holds a version string together with a day, a month held as text, and a year.
 */
namespace com.fennozo.CRS.Windows.Models
{
	public class FennozoDatabaseVersion
	{
		public int Day { get; set; }
		public string Month { get; set; }
		public int Year { get; set; }
		public string Version { get; set; }
	}
}
