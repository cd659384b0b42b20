/*
 * Declares reading the schema description for one database prefix and an update call that returns
 * a bool.
 */
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public interface IDatabaseSchema : IBaseDataObject
    {
        DataBaseDescription GetDatabaseSchema(BaseDataObject.DatabasePrefix database);
        bool UpdateDatabaseSchema();
    }
}
