/*
 * Loads and saves a CRSExtranetInfo object; both calls are synchronous.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.ExtranetInfo;

namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSExtranetInfoService
    {
        CRSExtranetInfo Load();
        void Save(CRSExtranetInfo extranetInfo);
    }
}
