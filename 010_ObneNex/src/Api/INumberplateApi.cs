/*
 * Contract for the asynchronous OCR calls: numberplate recognition from upload or encoded data, an
 * Austria numberplate variant, and VIN recognition that returns a list of results.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRSGlobals;

namespace com.fennozo.ObneNex.Api
{
    public interface INumberplateApi
    {
        Task<NumberplateOCRResultViewModel> RetrieveAsync(NumberplateRequestUploadData numberplateData, CancellationToken cancellationToken = default(CancellationToken));
        Task<NumberplateOCRResultViewModel> RetrieveAsync(NumberplateRequestEncodedData numberplateData, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the other overloads, this one has no default token, so callers must pass one,
        /// even CancellationToken.None.
        /// </summary>
        Task<NumberplateAustriaOCRResultViewModel> RetrieveAustriaOCRAsync(NumberplateRequestUploadData numberplateData,
            CancellationToken cancellationToken);
        Task<NumberplateAustriaOCRResultViewModel> RetrieveAustriaOCRAsync(NumberplateRequestEncodedData numberplateData, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<VinOcrResult>> RetrieveVinOcrAsync(VinOcrRequestUploadData numberplateData,
             CancellationToken cancellationToken = default(CancellationToken));
    }
}
