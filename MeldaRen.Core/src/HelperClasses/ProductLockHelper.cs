/*
 * Locks products for a member by passing a record lock a comma-joined list of "product ; 0 ; date"
 * entries and retrying until the insert succeeds or the retries run out. The plain lock methods
 * pass a clean-up interval of 0, the clean-up variants pass the caller's value, and a single
 * product is wrapped in a one-item list. Unlocking removes every product lock held for the member
 * in the given table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MeldaRen.Core.Data;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.HelperClasses
{
	public class ProductLockHelper
	{
		private IRecordLock recordLock;

		private string constring { get; set; }


	    public ProductLockHelper()
		{
            constring = Connection.GetConnectionString("System", false);
            recordLock = new RecordLock();
		}


		#region Locking Methods
		public bool LockProducts(int pcid,List<string> productIds, string memberId, string tableName, DateTime bookingDate, int retryCount = 10)
		{
			return InsertProductLock(pcid ,productIds, memberId, tableName, bookingDate, retryCount, 0);
		}

		public bool LockProductsWithCleanUp(int pcid, List<string> productIds, string memberId, string tableName, DateTime bookingDate, int cleanUpInterval, int retryCount = 10)
		{
			return InsertProductLock(pcid, productIds, memberId, tableName, bookingDate, retryCount, cleanUpInterval);
		}

		public bool LockProduct(int pcid, string productId, string memberId, string tableName, DateTime bookingDate, int retryCount = 10)
		{
			return InsertProductLock(pcid, new List<string> { productId }, memberId, tableName, bookingDate, retryCount, 0);
		}

		public bool LockProductWithCleanUp(int pcid, string productId, string memberId, string tableName, DateTime bookingDate, int cleanUpInterval, int retryCount = 10)
		{
			return InsertProductLock(pcid, new List<string>{productId}, memberId, tableName, bookingDate, retryCount, cleanUpInterval);
		}
		#endregion

		#region UnLocking Methods

		public bool DeleteMemberProductRecordLock(string memberId, string tableName)
		{
		    return recordLock.DeleteProductLock(memberId, tableName);
		}
		#endregion

		#region PrivateMethods

		/// <summary>
		/// Each entry ends with year, month and day run together without separators or zero
		/// padding.
		/// </summary>
		private bool InsertProductLock(int pcid, List<string> productIds, string memberId, string tableName, DateTime bookingDate, int retryCount, int cleanUpInterval)
		{
			var productsWithParameters = productIds.Select(p => string.Format("{0} ; 0 ; {1}{2}{3}",
																						 p,
																						 bookingDate.Year,
																						 bookingDate.Month,
																						 bookingDate.Day)).ToArray();
			var productIdAndBookingDate = string.Join(",", productsWithParameters);

			// The loop makes retryCount + 1 attempts and sleeps 500 ms after each failure,
			// including the last; the default of 10 means 11 attempts and up to about 5.5 seconds
			// blocked.
			for (var count = 0; count <= retryCount; count++)
			{
			    var success = recordLock.InsertProductLockWithCleanup(productIdAndBookingDate, tableName, pcid, memberId, cleanUpInterval);

				if (success)
					return true;

				Thread.Sleep(500);
			}

			return false;
		}


		/// <summary>
		/// The result is always 15 characters: the member id, a bar and enough GUID characters to
		/// fill the rest. A member id longer than 14 characters makes Substring throw.
		/// </summary>
		public string GenerateMemberIdForLock(string memberId)
		{
			return string.Format(@"{0}|{1}", memberId, Guid.NewGuid().ToString().Substring(0,14 - memberId.Length));
		}
		#endregion

	}
}
