/*
 * Creates and removes record and product locks by passing item name, table, PC id, user and
 * cleanup minutes to stored procedures on the system database, which the parameterless constructor
 * selects. Every method reports its outcome as a bool instead of throwing database errors:
 * exceptions from the executed procedures are caught and turned into false, and most are logged
 * through AppException first. Each method begins with ResetParameters before setting its own
 * parameters.
 */
using System;
using MeldaRen.Core.Data.BaseObjects;
using System.Data.SqlClient;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Data
{
    public class RecordLock : BaseDataObject, IRecordLock
    {
        public RecordLock()
            : base(DatabasePrefix.System)
        { }

        /// <summary>
        /// Inserts a record into the record lock database without regard for automatic cleanup or users.
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="tableName"></param>
        /// <param name="pcid"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool InsertRecordLock(string itemName, string tableName, int pcid, string userId)
        {
            ResetParameters();
            SetInputParameter("@ItemName", System.Data.SqlDbType.NVarChar, itemName);
            SetInputParameter("@TableName", System.Data.SqlDbType.NVarChar, tableName);
            SetInputParameter("@PCID", System.Data.SqlDbType.Int, pcid);
            SetInputParameter("@UserID", System.Data.SqlDbType.NVarChar, userId);

            try
            {
                // The scalar result is ignored, so success means only that the procedure ran
                // without throwing. A failure here is returned as false without being logged.
                ExecuteScalar("GCUSP_AddRecordLock");
            }
            catch (Exception)
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts a record into the record lock database with automatic cleanup but without regard for users.
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="tableName"></param>
        /// <param name="pcid"></param>
        /// <param name="userId"></param>
        /// <param name="minutesforCleanup"></param>
        /// <returns></returns>
        public bool InsertRecordLockWithCleanup(string itemName, string tableName, int pcid, string userId, int minutesforCleanup)
        {
            // Same parameters as InsertRecordLock plus @MinutesForCleanup; failures are logged
            // before false is returned.
            ResetParameters();
            SetInputParameter("@ItemName", System.Data.SqlDbType.NVarChar, itemName);
            SetInputParameter("@TableName", System.Data.SqlDbType.NVarChar, tableName);
            SetInputParameter("@PCID", System.Data.SqlDbType.Int, pcid);
            SetInputParameter("@UserID", System.Data.SqlDbType.NVarChar, userId);
            SetInputParameter("@MinutesForCleanup", System.Data.SqlDbType.Int, minutesforCleanup);

            try
            {
                ExecuteScalar("GCUSP_AddRecordLockWithCleanup");

            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertRecordLockWithCleanup", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes a lock on a record.
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool DeleteRecordLock(string itemName, string tableName)
        {
            ResetParameters();
            SetInputParameter("@ItemName", System.Data.SqlDbType.NVarChar, itemName);
            SetInputParameter("@TableName", System.Data.SqlDbType.NVarChar, tableName);

            try
            {
                ExecuteScalar("GCUSP_DeleteRecordLock");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in DeleteRecordLock", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports true only when the procedure returns a positive number. A zero or negative
        /// result yields false, just like a database error.
        /// </summary>
        public bool InsertProductLockWithCleanup(string itemName, string tableName, int pcid,
            string userId, int cleanupInterval)
        {
            // An empty item name returns false without touching the database. A null name throws
            // here, before the try, and reaches the caller.
            if (itemName.Length <= 0)
            {
                return false;
            }

            int returnvalue = 0;

            try
            {
                ResetParameters();
                SetInputParameter("@ItemName", System.Data.SqlDbType.NVarChar, itemName);
                SetInputParameter("@TableName", System.Data.SqlDbType.NVarChar, tableName);
                SetInputParameter("@PCID", System.Data.SqlDbType.Int, pcid);
                SetInputParameter("@UserID", System.Data.SqlDbType.NVarChar, userId);
                SetInputParameter("@MinutesForCleanup", System.Data.SqlDbType.Int, cleanupInterval);

                // Convert.ToInt32 turns a null scalar into 0, giving false. A DBNull result throws
                // InvalidCastException, which the catch also turns into false.
                returnvalue = Convert.ToInt32(ExecuteScalar("GCUSP_InsertProductLock"));

                if (returnvalue > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertProductLock", ex);
                return false;
            }
        }
        public bool DeleteProductLock(string userId, string tableName)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@TableName", System.Data.SqlDbType.NVarChar, tableName);
                SetInputParameter("@MemberId", System.Data.SqlDbType.NVarChar, userId);
                ExecuteScalar("GCUSP_DeleteProductLock");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in DeleteProductLog", ex);
                return false;
            }
            return true;
        }
    }
}
