/*
 * Input to DownloadToFileAsync: the file to fetch, the local target folder and the cancellation
 * source for the transfer.
 */
using System.Threading;

using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models
{
    public class ProcessDownloadModel
    {
        public UpdateFile UpdateFile { get; set; }

        public string OutputFolder { get; set; }

        public CancellationTokenSource CancellationTokenSource { get; set; }
    }
}
