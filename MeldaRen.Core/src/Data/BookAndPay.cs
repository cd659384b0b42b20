/*
 * Inserts, deletes and reads book-and-pay bookings keyed by a member id and a booking GUID. Each
 * of the three methods clears the parameter set held by BaseDataObject, fills it for its own
 * stored procedure and then runs that procedure by name.
 */
using System;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    internal class BookAndPay : BaseDataObject
    {
        public void Add(int memberId, Guid bookingGuid, string activityId, DateTime startDateTime, string[] productIds)
        {
            // Parameters set by an earlier call on this instance are cleared before this call sets
            // its own.
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@BookingGuid", SqlDbType.UniqueIdentifier, bookingGuid);
            // The activity id is sent as NVarChar sized to 15 characters.
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            // The scalar this insert returns is kept, because it is read further down when product
            // ids are supplied.
            object response = this.ExecuteScalar("GCUSP_InsertBookAndPayBooking");

            // The response is cast to int only when the array is non-null and has at least one
            // entry, so a null or empty productIds leaves the scalar unused.
            if (productIds != null && productIds.Length > 0)
            {
                int bookingId = (int)response;

                foreach (string productId in productIds)
                {
                    ResetParameters();
                    SetInputParameter("@BookAndPayBookingId", SqlDbType.Int, bookingId);
                    SetInputParameter("@ProductId", SqlDbType.NVarChar, 15, productId);
                }
            }
        }

        public void Delete(int memberId, Guid bookingGuid)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@BookingGuid", SqlDbType.UniqueIdentifier, bookingGuid);
            // The scalar result is discarded; the procedure runs only for its effect.
            this.ExecuteScalar("GCUSP_DeleteBookAndPayBooking");
        }

        public DataTable Get(int memberId, Guid bookingGuid)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@BookingGuid", SqlDbType.UniqueIdentifier, bookingGuid);
            // Unlike Add and Delete, this passes CommandType.StoredProcedure explicitly and
            // returns the filled DataTable to the caller as it is.
            return this.ExecuteDataTable("GCUSP_GetBookAndPayBooking", CommandType.StoredProcedure);
        }
    }
}
