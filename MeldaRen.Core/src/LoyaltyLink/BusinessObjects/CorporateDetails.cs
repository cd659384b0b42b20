/*
 * Holds the five corporate values of a member row, filled by Populate from an object array or a
 * DataRow and handed back by ToArray in the same fixed order. Only InheritCCWorkAddress is
 * length-checked, and only once TemplateLoaded is set true; ExceptionMode then decides whether an
 * over-long value is cut or rejected. Because INHERITCCWORKADDRESS_MAXLEN starts at 0, set it and
 * ExceptionMode before turning TemplateLoaded on and assigning values.
 */
using System;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing the corporate columns of a member row
	/// </summary>
	[Serializable()]
	public class CorporateDetails : IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns.
		/// </summary>
		public readonly int CORPORATEDETAILS_FIELDCOUNT = 5;

		/// <summary>
		/// The value-taking constructors call Populate before this flag can be set, so they always
		/// skip the length check.
		/// </summary>
		private bool _templateLoaded = false;

		private byte _corporateContactInd = 0;
		private int _corporateID = 0;
		private byte _corporatePrimaryContactInd = 0;
		private byte _ignoreCorporateSubsInd = 0;
		/// <summary>
		/// Starts as "0" rather than empty, so a new, unpopulated instance sends "0" from ToArray.
		/// </summary>
		private string _inheritCCWorkAddress = "0";
		private Configuration.LengthExceptionType _exceptionMode;

		/// <summary>
		/// Stays 0 until set; with the template loaded and this unset, any non-empty value is over
		/// the limit.
		/// </summary>
		public int INHERITCCWORKADDRESS_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the CorporateDetails class
		/// </summary>
		public CorporateDetails()
		{
		}

		/// <summary>
		/// Initializes a new instance of the CorporateDetails class
		/// </summary>
		/// <param name="values">An object array containing exactly 5 values</param>
		public CorporateDetails(object[] values)
		{
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the CorporateDetails class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 5 columns</param>
		public CorporateDetails(DataRow dr)
		{
			Populate(dr);
		}

		public byte CorporateContactInd
		{
			get { return this._corporateContactInd; }
			set { this._corporateContactInd = value; }
		}

		public int CorporateID
		{
			get { return this._corporateID; }
			set { this._corporateID = value; }
		}

		public byte CorporatePrimaryContactInd
		{
			get { return this._corporatePrimaryContactInd; }
			set { this._corporatePrimaryContactInd = value; }
		}

		public byte IgnoreCorporateSubsInd
		{
			get { return this._ignoreCorporateSubsInd; }
			set { this._ignoreCorporateSubsInd = value; }
		}

		/// <summary>
		/// Gets or sets the InheritCCWorkAddress column value
		/// </summary>
		public string InheritCCWorkAddress
		{
			get
			{
				return this._inheritCCWorkAddress;
			}
			set
			{
				if (_templateLoaded)
				{
					// While the template is loaded, a null value throws here; otherwise null is
					// stored as given.
					if (value.Length <= INHERITCCWORKADDRESS_MAXLEN)
					{
						this._inheritCCWorkAddress = value;
					}
					else
					{
						// Any mode other than Truncate throws. With a limit of 1 and the value
						// "10", Truncate stores "1".
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._inheritCCWorkAddress = value.Substring(0, INHERITCCWORKADDRESS_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + INHERITCCWORKADDRESS_MAXLEN.ToString() + "for InheritCCWorkAddress");
					}
				}
				else
				{
					this._inheritCCWorkAddress = value;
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

		public void Populate(object[] values)
		{
			if (values.Length == CORPORATEDETAILS_FIELDCOUNT)
			{
				try
				{
					// Convert.ToByte throws on DBNull or on a value above 255, and the catch below
					// rethrows it.
					CorporateContactInd = Convert.ToByte(values[0]);
					CorporateID = Convert.ToInt32(values[1]);
					CorporatePrimaryContactInd = Convert.ToByte(values[2]);
					IgnoreCorporateSubsInd = Convert.ToByte(values[3]);
					InheritCCWorkAddress = values[4].ToString();
				}
				catch (Exception ex)
				{
					// The caller gets a plain Exception carrying the caught message and that
					// exception's own inner exception, not the conversion exception itself.
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + CORPORATEDETAILS_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		public void Populate(DataRow dr)
		{
			// The width is checked first, but values are read by column name, so the row must have
			// exactly five columns carrying these names.
			if (dr.ItemArray.Length == CORPORATEDETAILS_FIELDCOUNT)
			{
				try
				{
					this.CorporateContactInd = Convert.ToByte(dr["CorporateContactInd"]);
					this.CorporateID = Convert.ToInt32(dr["CorporateID"]);
					this.CorporatePrimaryContactInd = Convert.ToByte(dr["CorporatePrimaryContactInd"]);
					this.IgnoreCorporateSubsInd = Convert.ToByte(dr["IgnoreCorporateSubsInd"]);
					// A DBNull column turns into an empty string here, which then goes through the
					// length check.
					this.InheritCCWorkAddress = dr["InheritCCWorkAddress"].ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + CORPORATEDETAILS_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
			}
		}

		/// <summary>
		/// Values in the column order of MWS_UpdateMemberCorporateDetails, from
		/// @CorporateContactInd through @InheritCCWorkAddress.
		/// </summary>
		public object[] ToArray()
		{
			// Indexes match Populate(object[]), so the array returned can be fed straight back
			// into Populate.
			object[] tempObject = new object[CORPORATEDETAILS_FIELDCOUNT];

			tempObject[0] = this.CorporateContactInd;
			tempObject[1] = this.CorporateID;
			tempObject[2] = this.CorporatePrimaryContactInd;
			tempObject[3] = this.IgnoreCorporateSubsInd;
			tempObject[4] = this.InheritCCWorkAddress;

			return tempObject;
		}
	}
}
