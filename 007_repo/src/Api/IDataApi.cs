/*
 * Contract for downloading by URL or by UpdateFile, either into a byte array or into a file in an
 * output directory, with progress as a fraction, plus a size query in bytes. DownloadApi resumes
 * partial files in the directory variants.
 */
using com.fennozo.DrasaZo.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Api
{
    public interface IDataApi
    {
        Task<byte[]> DownloadDataAsync(string url, CancellationToken cancellationToken, IProgress<double> progress);

        Task<long> GetSizeAsync(string url, CancellationToken cancellationToken);

        Task DownloadDataAsync(string url, string outputDirectory, CancellationToken cancellationToken, IProgress<double> progress);

        Task<byte[]> DownloadDataAsync(UpdateFile fileToDownload, CancellationToken cancellation, IProgress<double> progress);

        Task DownloadDataAsync(UpdateFile fileToDownload, string outputDirectory, CancellationToken cancellation, IProgress<double> progress);
    }
}
