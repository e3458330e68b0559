/*
 * Options for an update check: whether to skip the software check, a cancellation source and a
 * progress sink for status reports.
 */
using System;
using System.Threading;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

public class CheckForUpdateSettings
{
    public bool SkipSoftwareCheck { get; set; }

    public CancellationTokenSource CancellationTokenSource { get; set; }

    public IProgress<DownloadStatusReport> StatusReportProgress { get; set; }
}
