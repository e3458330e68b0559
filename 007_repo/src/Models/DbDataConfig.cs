using com.fennozo.UpdateBusinessEntities;

namespace com.fennozo.DrasaZo.Models
{
    public class DbDataConfig : DataConfigViewModel, IDataConfig
    {
    }
}
