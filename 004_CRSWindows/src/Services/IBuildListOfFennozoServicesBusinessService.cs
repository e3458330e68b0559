/*
 * Business service that builds an indexable list of FennozoServiceModel entries, with a logger
 * inherited from IBusinessService.
 */
using com.fennozo.CRS.Windows.Services.Reachability.Models;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IBuildListOfFennozoServicesBusinessService : IBusinessService
    {
        IList<FennozoServiceModel> Execute();
    }
}
