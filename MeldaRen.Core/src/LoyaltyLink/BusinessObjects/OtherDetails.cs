using System;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing the remaining indicator and link columns of a member row
	/// </summary>
	[Serializable()]
	public class OtherDetails : IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns. HasBankAccount and
		/// HasValidBankAccount are worked out on read and are not among them.
		/// </summary>
		public readonly int OTHERDETAILS_FIELDCOUNT = 10;

		private bool _templateLoaded = false;

		private string _preferredLockerID = string.Empty;
		private Configuration.LengthExceptionType _exceptionMode;

		public int PREFERREDLOCKERID_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the OtherDetails class
		/// </summary>
		public OtherDetails()
		{
		}

		/// <summary>
		/// Initializes a new instance of the OtherDetails class
		/// </summary>
		/// <param name="values">An object array containing exactly 10 values</param>
		public OtherDetails(object[] values)
		{
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the OtherDetails class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 10 columns</param>
		public OtherDetails(DataRow dr)
		{
			Populate(dr);
		}

		public byte CardRequiredInd { get; set; }

		public byte IgnorePrimarySubsInd { get; set; }

		/// <summary>
		/// Id of the primary member this member is linked to; 0 when not linked.
		/// </summary>
		public int LinkedTo { get; set; }

		public byte PictureTakenInd { get; set; }

		/// <summary>
		/// Gets or sets the PreferredLockerID column value
		/// </summary>
		public string PreferredLockerID
		{
			get
			{
				return this._preferredLockerID;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= PREFERREDLOCKERID_MAXLEN)
					{
						this._preferredLockerID = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._preferredLockerID = value.Substring(0, PREFERREDLOCKERID_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + PREFERREDLOCKERID_MAXLEN.ToString() + "for PreferredLockerID");
					}
				}
				else
				{
					this._preferredLockerID = value;
				}
			}
		}

		public byte PrimaryAddressInd { get; set; }

		public byte PrimaryMemberInd { get; set; }

		public byte SmartCardUpdateInd { get; set; }

		/// <summary>
		/// Linked member booked for by default; null when none is set.
		/// </summary>
		public int? DefaultLinkedIDToBookFor { get; set; }

		public byte BlockLinkedBookingsInd { get; set; }

		/// <summary>
		/// True when the member row carries an account number.
		/// </summary>
		public bool HasBankAccount { get; set; }

		/// <summary>
		/// True when the member's account details are recorded as valid.
		/// </summary>
		public bool HasValidBankAccount { get; set; }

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

		public void Populate(object[] values)
		{
			if (values.Length == OTHERDETAILS_FIELDCOUNT)
			{
				try
				{
					CardRequiredInd = Convert.ToByte(values[0]);
					IgnorePrimarySubsInd = Convert.ToByte(values[1]);
					LinkedTo = Convert.ToInt32(values[2]);
					PictureTakenInd = Convert.ToByte(values[3]);
					PreferredLockerID = values[4].ToString();
					PrimaryAddressInd = Convert.ToByte(values[5]);
					PrimaryMemberInd = Convert.ToByte(values[6]);
					SmartCardUpdateInd = Convert.ToByte(values[7]);
					DefaultLinkedIDToBookFor = (values[8] == null || values[8] == DBNull.Value) ? (int?)null : Convert.ToInt32(values[8]);
					BlockLinkedBookingsInd = Convert.ToByte(values[9]);
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + OTHERDETAILS_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		public void Populate(DataRow dr)
		{
			if (dr.ItemArray.Length == OTHERDETAILS_FIELDCOUNT)
			{
				Populate(new object[]
					{
						dr["CardRequiredInd"], dr["IgnorePrimarySubsInd"], dr["LinkedTo"], dr["PictureTakenInd"],
						dr["PreferredLockerID"], dr["PrimaryAddressInd"], dr["PrimaryMemberInd"], dr["SmartCardUpdateInd"],
						dr["DefaultLinkedIDToBookFor"], dr["BlockLinkedBookingsInd"]
					});
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + OTHERDETAILS_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
			}
		}

		/// <summary>
		/// Values in the column order of MWS_UpdateMemberOtherDetails, from @CardRequiredInd
		/// through @BlockLinkedBookingsInd.
		/// </summary>
		public object[] ToArray()
		{
			object[] tempObject = new object[OTHERDETAILS_FIELDCOUNT];

			tempObject[0] = this.CardRequiredInd;
			tempObject[1] = this.IgnorePrimarySubsInd;
			tempObject[2] = this.LinkedTo;
			tempObject[3] = this.PictureTakenInd;
			tempObject[4] = this.PreferredLockerID;
			tempObject[5] = this.PrimaryAddressInd;
			tempObject[6] = this.PrimaryMemberInd;
			tempObject[7] = this.SmartCardUpdateInd;
			tempObject[8] = this.DefaultLinkedIDToBookFor;
			tempObject[9] = this.BlockLinkedBookingsInd;

			return tempObject;
		}
	}
}
