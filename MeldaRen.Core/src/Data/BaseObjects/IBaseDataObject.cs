/*
 * Exposes two read-only strings, DbName and ServerName, which data-access interfaces inherit.
 */
namespace MeldaRen.Core.Data.BaseObjects
{
    public interface IBaseDataObject
    {
        string DbName { get; }

        string ServerName { get; }
    }
}
