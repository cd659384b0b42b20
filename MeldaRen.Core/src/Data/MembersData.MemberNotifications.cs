/*
 * Loads everything a member should be notified about (upcoming bookings, unpaid sales and
 * messages) from one stored procedure returning three result tables, and removes individual
 * messages. The column-name constants are shared by the three private row readers, which turn a
 * DataRow into a booking, an unpaid sale or a message and map null dates to DateTime.MinValue.
 * GetMemberNotifications resets the shared parameters, runs the procedure and feeds each table's
 * rows to its reader. RemoveMemberMessage reads a single result row to get the outcome and the
 * message's previous type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public class MemberNotifications : BaseDataObject,IMemberNotificationsData
    {
        #region Column Constants

        public const string BookingId = "BookingID";
        public const string ActivityId = "ActivityID";
        public const string ActivityDescription = "Description";
        public const string ActivityStartDateTime = "StartDateTime";
        public const string ActivityEndDateTime = "EndDateTime";
        public const string DueDate = "DueDate";
        public const string StatusInd = "StatusInd";
        /// <summary>
        /// SalesInvoiceId and Id both name the same "ID" column, and the table it is read from
        /// decides its meaning.
        /// </summary>
        public const string SalesInvoiceId = "ID";
        public const string Total = "Total";
        public const string Reference = "Reference";
        public const string TypeInd = "TypeInd";
        public const string Id = "ID";
        public const string Type = "Type";
        public const string ActivateDate = "ActivateDate";
        public const string Subject = "Subject";
        public const string Details = "Details";
        public const string UserName = "UserName";
        public const string RaisedDate = "RaisedDate";
        #endregion

        #region Constructors

        public MemberNotifications()
        {
        }

        public MemberNotifications(string dbName, string serverName, string userId, string password,
                                 bool useTrustedSecurity, string applicationName)
             : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {

        }

        #endregion


        /// <summary>
        /// The returned object always holds three non-null lists, which stay empty when the data
        /// set is null or has no tables. partyBookingIndicator defaults to 0 and is passed straight
        /// to the procedure.
        /// </summary>
        public MemberNotificationDetails GetMemberNotifications(int memberId, int partyBookingIndicator = 0)
        {
            var result = new MemberNotificationDetails();
            var upcomingBookings = new List<UpcomingBooking>();
            var unpaidSales = new List<UnpaidSale>();
            var memberMessages = new List<MemberMessage>();

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@PartyBookingIndicator", SqlDbType.Int, partyBookingIndicator);
            var ds = ExecuteDataSet("GCUSP_GetMemberNotifications");
            if (ds != null && ds.Tables.Count > 0)
            {
                // Tables are read by position (0 holds bookings, 1 unpaid sales and 2 messages),
                // so the procedure's result order must not change.
                upcomingBookings.AddRange(from DataRow row in ds.Tables[0].Rows select ReadUpcomingBooking(row));
                if (ds.Tables[1] != null)
                    unpaidSales.AddRange(from DataRow row in ds.Tables[1].Rows select ReadUnpaidSales(row));
                if (ds.Tables[2] != null) memberMessages.AddRange
                    (from DataRow row in ds.Tables[2].Rows select ReadMessages(row));
            }
            result.UpcomingBookings = upcomingBookings;
            result.UnpaidSales = unpaidSales;
            result.MemberMessages = memberMessages;
            return result;
        }
        /// <summary>
        /// Removes a notification from a member's message history, either permanently
        /// or by disabling it in the database.
        /// </summary>
        /// <param name="correspondenceId"></param>
        /// <param name="deletePermanently"></param>
        /// <param name="oldType">out parameter of type of the deleted message</param>
        /// <returns></returns>
        public bool RemoveMemberMessage(int correspondenceId, bool deletePermanently,out int oldType)
        {
            var validRow = 0;
            // oldType starts at -1 and stays there when no row comes back, but if a row's OldType
            // cannot be parsed, TryParse sets it to 0.
            oldType = -1;
            ResetParameters();
            SetInputParameter("@CorrespondenceID", SqlDbType.Int, correspondenceId);
            SetInputParameter("@DeletePermanently", SqlDbType.Bit, deletePermanently);
            var dr = ExecuteStoredProc("GCUSP_RemoveMemberMessage");
            if (dr.HasRows)
            {
                //should be only one row returned by this stored procedure
                while (dr.Read())
                {
                    int.TryParse(Convert.ToString(dr["OldType"]), out oldType);
                    // The removal counts as successful only when the returned rowCount is above 0,
                    // and the loop stops after the first row.
                    validRow = Convert.ToInt32(dr["rowCount"]);
                    break;
                }
            }
            dr.Close();
            return (validRow > 0);
        }

        

        /// <summary>
        /// Type and BookAllSlotsInd pick the booking kind: Type 0 is an activity, Type 1 with
        /// BookAllSlotsInd 0 is a class, and Type 1 with BookAllSlotsInd 1 is a course. Any other
        /// combination leaves all three flags false.
        /// </summary>
        private static UpcomingBooking ReadUpcomingBooking(DataRow dr)
        {
            // SalesHistoryHelper turns StatusInd into text, and the value passes through int and
            // then byte before the enum cast, so in the default unchecked context 257 becomes 1.
            var salesHelper = new SalesHistoryHelper();
            // ActivityId, Description and ProductDesc are cast directly to string, so those
            // columns must hold non-null text, while null start or end times become
            // DateTime.MinValue.
            var booking = new UpcomingBooking
                             {
                                 BookingId = Convert.ToInt32(dr[BookingId]),
                                 ActivityId = (string)dr[ActivityId],
                                 ActivityDescription = (string)dr[ActivityDescription],
                                 StartDateTime = dr.IsNull(ActivityStartDateTime) ? DateTime.MinValue : 
                                    Convert.ToDateTime(dr[ActivityStartDateTime]),
                                 EndDateTime = dr.IsNull(ActivityEndDateTime) ? DateTime.MinValue : 
                                    Convert.ToDateTime(dr[ActivityEndDateTime]),
                                 Status = salesHelper.GetStatusDescription(
                                    (SaleInvoice.StatusInd)(byte)Convert.ToInt32(dr[StatusInd])),
                                 Location = (string)dr["ProductDesc"],
                                 Total = Convert.ToDecimal(dr[Total]),
                                 Duration = Convert.ToInt32(dr["Duration"]),
                                 IsActivity = Convert.ToInt32(dr[Type]) == 0,
                                 IsClass = Convert.ToInt32(dr["BookAllSlotsInd"]) == 0 && 
                                    Convert.ToInt32(dr[Type]) == 1,
                                 IsCourse = Convert.ToInt32(dr["BookAllSlotsInd"]) == 1 && 
                                    Convert.ToInt32(dr[Type]) == 1,
                                 PartyBookingIndicator = Convert.ToInt32(dr["PartyInd"]),
                                 PartySize = Convert.ToInt32(dr["PartySize"])
                             };
                                 

            return booking;
        }


        private static UnpaidSale ReadUnpaidSales(DataRow dr)
        {
            // A null DueDate becomes DateTime.MinValue, while Reference is cast directly and must
            // be non-null text.
            var sales = new UnpaidSale
                             {
                                 DueDate = dr.IsNull(DueDate) ? DateTime.MinValue : Convert.ToDateTime(dr[DueDate]),
                                 Reference = (string)dr[Reference],
                             };
            // A null description becomes an empty string instead of failing the string cast.
            sales.Description = dr.IsNull(ActivityDescription) ? string.Empty : (string)dr[ActivityDescription];
            sales.Total = Convert.ToDecimal(dr[Total]);
            sales.SalesInvoiceId = Convert.ToInt32(dr["ID"]);
            return sales;
        }

        private static MemberMessage ReadMessages(DataRow dr)
        {
            // A null Type column is replaced by 99 before the byte and enum casts, and UserName
            // uses ToString, so a DBNull value becomes an empty string.
            var message = new MemberMessage {
                ActivateDate = dr.IsNull(ActivateDate) ? DateTime.MinValue : Convert.ToDateTime(dr[ActivateDate]),
                RaisedDate = dr.IsNull(RaisedDate) ? DateTime.MinValue : Convert.ToDateTime(dr[RaisedDate]),
                Subject = (string)dr[Subject],
                Details = (string)dr[Details],
                Type = (Constants.Members.MessageType) (byte)(dr.IsNull(Type) ? 99 : Convert.ToInt32(dr[Type])),
                Id = Convert.ToInt32(dr["ID"]),                
                UserName = dr[UserName].ToString()
            };  
            return message;
        }
    }
}
