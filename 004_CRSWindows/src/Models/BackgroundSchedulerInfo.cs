/*
 * Mutable record of the background online-update check: when it last ran, whether one is running
 * now, its result and any error text.
 */
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Models;

public class BackgroundSchedulerInfo
{
    public DateTime? LastUpdateCheck { get; set; }
    public bool IsBackgroundOnlineUpdateInProgress { get; set; }
    public BackgroundSchedulerUpdateStatus LastOnlineUpdateCheckResult { get; set; }
   
    public string? OnlineErrorMessage { get; set; }

}
