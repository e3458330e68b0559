/*
 * Business service that builds a sequence of DataUpdateModel entries, with its logger coming from
 * IBusinessService.
 */
using com.fennozo.CRS.Windows.Models;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IBuildListOfDataUpdateModeBusinessService : IBusinessService
    {
        IEnumerable<DataUpdateModel> Execute();
    }
}
