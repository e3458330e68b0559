/*
 * One progress message for a download, holding its text, a status value and, when something
 * failed, the error details.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

public class DownloadStatusReport
{
    public string Report { get; set; }

    public CRSDownloadStatus DownloadStatus { get; set; }

    public ErrorInfoModel ErrorInfo { get; set; }
    public bool IsErrorInfoAvailable => ErrorInfo is not null;
}
