using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Application-level record locks keyed by item name and table name, held per PC and user.
    /// </summary>
    public interface IRecordLock
    {
        /// <summary>
        /// Locks a record
        /// </summary>
        /// <param name="itemName">itemName is nothing but the tables unique Id converted to string</param>
        bool InsertRecordLock(string itemName, string tableName, int pcid, string userId);

        /// <summary>
        /// Unlocks a record in the Application Lock table
        /// </summary>
        /// <param name="itemName"> itemName is nothing but the tables unique Id converted to string</param>
        bool DeleteRecordLock(string itemName, string tableName);

        /// <summary>
        /// Check if it is locked. If not lock it.
        /// </summary>
        /// <param name="itemName">itemName is nothing but the tables unique Id converted to string</param>
        bool InsertRecordLockWithCleanup(string itemName, string tableName, int pcid,
                                        string userId, int minutesForCleanup);

        /// <summary>
        /// Deletes the entries for a given user for a given table.
        /// </summary>
        bool DeleteProductLock(string userId, string tableName);

        /// <summary>
        /// Used to check if the record is available to be locked within the specified time limit.
        /// If it's available, it is locked, else, an error is displayed,
        /// </summary>
        bool InsertProductLockWithCleanup(string itemName, string tableName, int pcid,
                                            string userId, int minutesForCleanup);
    }
}
