using System.Collections.Generic;

using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

public class NullCheckDatabaseUpdateResultModel : ICheckDatabaseUpdateResultModel
{
	private static NullCheckDatabaseUpdateResultModel _instance;

	private NullCheckDatabaseUpdateResultModel()
	{ }

	public static NullCheckDatabaseUpdateResultModel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NullCheckDatabaseUpdateResultModel();
			}

			return _instance;
		}
	}

	public string DatabaseRelease => string.Empty;
	public bool DatabaseUpdateAvailable => false;
	public bool FullReleaseUpdateAvailable => false;

	public ulong? TotalDownloadSize => 0UL;

	/// <summary>
	/// Each read returns a new empty list, so a caller that modifies it does not affect later
	/// reads.
	/// </summary>
	public IEnumerable<UpdateFile> UpdateFiles => new List<UpdateFile>();

	public bool IsServiceReachable => false;
	public bool IsDatabaseUpdateAvailable => false;
}
