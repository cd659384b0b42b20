using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// For maintaining booking details temporarily, until the user has completed their checkout
    /// </summary>
    public class BookAndPayHelper : BaseDataObject
    {
        /// <summary>
        /// To record a new safe temporary booking (ValidBooking != 1)
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="activityId">Booking Activity Id</param>
        /// <param name="startDateTime">Booking start date and time</param>
        /// <param name="productIds">List of product Ids that form part of the booking</param>
        /// <returns>The new Guid assigned to the booking.</returns>
        public Guid Add(int memberId, string activityId, DateTime startDateTime, string[] productIds)
        {
            // The Guid is created here rather than by the store so the caller gets the booking's
            // key back without a second read.
            Guid bookingGuid = Guid.NewGuid();

            BookAndPay obj = new BookAndPay();
            obj.Add(memberId, bookingGuid,
                activityId, startDateTime, productIds);

            return bookingGuid;
        }

        /// <summary>
        /// To delete a temporary booking that is still incomplete
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="bookingGuid">The booking's Id</param>
        public void Delete(int memberId, Guid bookingGuid)
        {
            BookAndPay obj = new BookAndPay();
            obj.Delete(memberId, bookingGuid);
        }

        /// <summary>
        /// To retrieve the temporary booking for a Member
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="bookingGuid">Booking Guid</param>
        /// <param name="activityId">Activity Id</param>
        /// <param name="startDateTime">Start Date and time of the activity</param>
        /// <param name="productIds">List of product Ids associated with the activitiy being booked, for collective (family package)</param>
        /// <returns>True if booking found, else false.</returns>
        public bool Get(int memberId, Guid bookingGuid,
            out string activityId, out DateTime startDateTime, out string[] productIds)
        {
            // Out parameters must be assigned before any return, so a missing booking yields null
            // activity, DateTime.MinValue and null products.
            activityId = null;
            startDateTime = DateTime.MinValue;
            productIds = null;

            List<string> prodIds = new List<string>();

            BookAndPay obj = new BookAndPay();
            DataTable dtBooking = obj.Get(memberId, bookingGuid);

            // A null table and an empty table are both treated as "not found" and return false.
            if (dtBooking != null && dtBooking.Rows.Count > 0)
            {
                // Activity and start time are read from the first row only; every row of the
                // booking is expected to repeat them, with one row per product.
                if (!dtBooking.Rows[0].IsNull("ActivityId"))
                {
                    activityId = Convert.ToString(dtBooking.Rows[0]["ActivityId"]);
                }

                if (!dtBooking.Rows[0].IsNull("StartDateTime"))
                {
                    startDateTime = Convert.ToDateTime(dtBooking.Rows[0]["StartDateTime"]);
                }

                // All rows are scanned for products, so a booking with no products still returns
                // true with an empty, non-null array.
                foreach (DataRow row in dtBooking.Rows)
                {
                    if (!row.IsNull("ProductId"))
                    {
                        string prodId = Convert.ToString(row["ProductId"]);
                        // Null and empty product ids are skipped, so the array can be shorter than
                        // the row count.
                        if (!String.IsNullOrEmpty(prodId))
                        {
                            prodIds.Add(prodId);
                        }
                    }
                }

                productIds = prodIds.ToArray();
                
                return true;
            }

            return false;
            
        }

        /// <summary>
        /// To look up the Description for an Activity Id
        /// </summary>
        /// <param name="activityId">The Activity Id</param>
        /// <returns>The Description</returns>
        public string GetActivityDescription(string activityId)
        {
            ActivityDetails details = new ActivityDetails(activityId);
            details.PopulateActivityDetails();
            return details.Description;
        }

        /// <summary>
        /// To determine whether there is an associated booking for the given Bookingref 
        /// and whether it has been paid (and allowing for deposits made)
        /// </summary>
        /// <param name="bookingRef">The Booking Ref</param>
        /// <returns>True if booking is paid, else false.</returns>
        public bool IsInvoicePaid(int bookingRef)
        {
            bool paid = false;
            // Parameters are reset first so that none left from an earlier call on this object
            // reach the stored procedure.
            this.ResetParameters();
            base.SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
            using (SqlDataReader dr = base.ExecuteStoredProc("GCUSP_IsInvoicePaidForBookingByBookingRef"))
            {
                // No row from the procedure counts as unpaid; only a Paid value of exactly 1
                // counts as paid.
                if (dr.Read())
                {
                    if (Convert.ToInt32(dr["Paid"]) == 1) paid = true;
                }
            }

            return paid;
        }
    }
}
