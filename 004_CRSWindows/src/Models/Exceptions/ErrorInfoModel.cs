namespace com.fennozo.CRS.Windows.Models.Exceptions
{
	/// <summary>
	/// Error code and description reported with a status report.
	/// </summary>
	public class ErrorInfoModel
	{
		public int Code { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Example: Code 42 with Description "Timeout" gives "Error 42: Timeout".
		/// </summary>
		public override string ToString() => $"Error {Code}: {Description}";
	}
}
