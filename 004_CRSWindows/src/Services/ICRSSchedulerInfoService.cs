/*
 * Loads and saves the background scheduler's BackgroundSchedulerInfo; both calls are synchronous.
 */
using com.fennozo.CRS.Windows.Models;
namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSSchedulerInfoService
    {
        BackgroundSchedulerInfo Load();
        void Save(BackgroundSchedulerInfo schedulerInfo);
    }
}
