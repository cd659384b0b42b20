/*
 * Records a member's attendance, either as a swipe at an entry point or directly against a
 * booking. A swipe is recorded at the entry point first. The member's bookings found within the
 * swipe check period for that entry point's site are then marked as attended. The parameterless
 * constructor builds the data objects with their default connection, and the other constructor
 * passes its connection details to both. Each method null-coalesces the data object before using
 * it.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    public class Attendance : IAttendance, IBaseDataObject
    {
          #region Properties
		private string _dbName;
		public string DbName
		{
			get
			{
				return _dbName;
			}
		}
		private string _serverName;
		public string ServerName
		{
			get
			{
				return _serverName;
			}
		}
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
		#endregion

        #region Data Object Properties
        private EntryPoints EntryPointData = null;
        private Bookings BookingData = null;
        #endregion
       
        #region Constructors

        public Attendance()
        {
            this.BookingData = new Bookings();
            this.EntryPointData = new EntryPoints();
        }

        public Attendance(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            this.BookingData = new Bookings(_dbName,_serverName,_userId,_password,_useTrustedSecurity, _applicationName);
            this.EntryPointData = new EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
        }

        #endregion
        
		#region Business Functions
        public void RecordAttendanceAgainstEntryPoint(int memberId, string entryPointId)
        {
            // The shorter overloads default the card id to null and the quantity to 1.
            RecordAttendanceAgainstEntryPoint(memberId,entryPointId,null, 1);
        }

        public void RecordAttendanceAgainstEntryPoint(int memberId, string entryPointId, int qty)
        {
            RecordAttendanceAgainstEntryPoint(memberId, entryPointId, null, qty);
        }

        public void RecordAttendanceAgainstEntryPoint(int memberId, string entryPointId, string cardId)
        {
            RecordAttendanceAgainstEntryPoint(memberId,entryPointId, cardId,1);
        }
        
        public void RecordAttendanceAgainstEntryPoint(int memberId, string entryPointId,string cardId, int qty)
        {
            // Throws before anything is written if the entry point id is null or empty. The
            // exception message is the parameter name.
            if (string.IsNullOrEmpty(entryPointId)) { throw new ArgumentException("entryPointId"); }

            this.EntryPointData = this.EntryPointData ?? new EntryPoints();
            this.EntryPointData.RecordAttendance(entryPointId, memberId, cardId, qty);

            // A member id of zero or less records only the entry point attendance and looks up no
            // bookings.
            if (memberId > 0)
            {
                this.BookingData = this.BookingData ?? new Bookings();
                List<int> bookingIds = this.BookingData.GetMemberBookingIdsWithinSwipeCheckPeriodForEntryPointsSite(memberId, entryPointId);
                // No update is made when no bookings fall inside the check period.
                if (bookingIds.Count > 0)
                {
                    this.BookingData.UpdateBookingAttendance(memberId,bookingIds , true);
                }
            }
        }

        public void RecordAttendanceAgainstBooking(int memberId, int bookingId)
        {
            this.BookingData = this.BookingData ?? new Bookings();
            int rowsAffected = this.BookingData.UpdateBookingAttendance(memberId, new int[] { bookingId } , true);
            // Any row count other than exactly one, whether zero or several, is reported as a
            // failure. The update has already run when this exception is thrown.
            if (rowsAffected!= 1) {throw new Exception("Attendance could not be recorded");}
        }

        #endregion
    }
}
