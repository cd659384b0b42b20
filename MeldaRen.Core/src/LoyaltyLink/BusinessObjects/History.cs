using System;
using System.Data;
using System.Data.SqlTypes;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing the history (dates and last user) columns of a member row
	/// </summary>
	[Serializable()]
	public class History : IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns.
		/// </summary>
		public readonly int HISTORY_FIELDCOUNT = 6;

		private bool _templateLoaded = false;

		private DateTime _addedDate;
		private DateTime _dateTimeChanged;
		private DateTime _firstBookingDateTime;
		private DateTime _joinDate;
		private DateTime _statusDate;
		private string _userID = string.Empty;
		private Configuration.LengthExceptionType _exceptionMode;

		public int USERID_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the History class
		/// </summary>
		public History()
		{
		}

		/// <summary>
		/// Initializes a new instance of the History class
		/// </summary>
		/// <param name="values">An object array containing exactly 6 values</param>
		public History(object[] values)
		{
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the History class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 6 columns</param>
		public History(DataRow dr)
		{
			Populate(dr);
		}

		public DateTime AddedDate
		{
			get { return this._addedDate; }
			set { this._addedDate = value; }
		}

		public DateTime DateTimeChanged
		{
			get { return this._dateTimeChanged; }
			set { this._dateTimeChanged = value; }
		}

		public DateTime FirstBookingDateTime
		{
			get { return this._firstBookingDateTime; }
			set { this._firstBookingDateTime = value; }
		}

		public DateTime JoinDate
		{
			get { return this._joinDate; }
			set { this._joinDate = value; }
		}

		public DateTime StatusDate
		{
			get { return this._statusDate; }
			set { this._statusDate = value; }
		}

		/// <summary>
		/// Gets or sets the UserID column value
		/// </summary>
		public string UserID
		{
			get
			{
				return this._userID;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= USERID_MAXLEN)
					{
						this._userID = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._userID = value.Substring(0, USERID_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + USERID_MAXLEN.ToString() + "for UserID");
					}
				}
				else
				{
					this._userID = value;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore()]
		public bool TemplateLoaded
		{
			set { _templateLoaded = value; }
		}

		[System.Xml.Serialization.XmlIgnore()]
		public Configuration.LengthExceptionType ExceptionMode
		{
			set { _exceptionMode = value; }
		}

		/// <summary>
		/// Every date is written to a SQL Server datetime column, so each must lie between the SQL
		/// minimum and maximum dates. An unset date (DateTime.MinValue) fails here.
		/// </summary>
		public void Validate()
		{
			ValidateDate(AddedDate, "AddedDate");
			ValidateDate(DateTimeChanged, "DateTimeChanged");
			ValidateDate(FirstBookingDateTime, "FirstBookingDateTime");
			ValidateDate(JoinDate, "JoinDate");
			ValidateDate(StatusDate, "StatusDate");
		}

		private static void ValidateDate(DateTime value, string name)
		{
			if ((value < SqlDateTime.MinValue.Value) | (value > SqlDateTime.MaxValue.Value))
			{
				throw new ArgumentException(name + " must be between the SQL minimum value (" + SqlDateTime.MinValue.ToString() + ") and the SQL maximum value (" + SqlDateTime.MaxValue.ToString() + "). Value specified: " + value.ToString());
			}
		}

		public void Populate(object[] values)
		{
			if (values.Length == HISTORY_FIELDCOUNT)
			{
				try
				{
					AddedDate = ToDate(values[0]);
					DateTimeChanged = ToDate(values[1]);
					FirstBookingDateTime = ToDate(values[2]);
					JoinDate = ToDate(values[3]);
					StatusDate = ToDate(values[4]);
					UserID = values[5].ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + HISTORY_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		/// <summary>
		/// A null or DBNull date leaves DateTime.MinValue, the unset value.
		/// </summary>
		private static DateTime ToDate(object value)
		{
			return (value == null || value == DBNull.Value) ? DateTime.MinValue : Convert.ToDateTime(value);
		}

		public void Populate(DataRow dr)
		{
			if (dr.ItemArray.Length == HISTORY_FIELDCOUNT)
			{
				Populate(new object[]
					{
						dr["AddedDate"], dr["DateTimeChanged"], dr["FirstBookingDateTime"],
						dr["JoinDate"], dr["StatusDate"], dr["UserID"]
					});
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + HISTORY_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
			}
		}

		/// <summary>
		/// Values in the column order of MWS_UpdateMemberHistoryDetails, from @AddedDate through
		/// @UserID.
		/// </summary>
		public object[] ToArray()
		{
			object[] tempObject = new object[HISTORY_FIELDCOUNT];

			tempObject[0] = this.AddedDate;
			tempObject[1] = this.DateTimeChanged;
			tempObject[2] = this.FirstBookingDateTime;
			tempObject[3] = this.JoinDate;
			tempObject[4] = this.StatusDate;
			tempObject[5] = this.UserID;

			return tempObject;
		}
	}
}
