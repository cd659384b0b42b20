using System;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing a row from the WorkContactDetails table
	/// </summary>
	[Serializable()]
	public class WorkContactDetails : ContactDetails, IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns. It must match the 16 assignments
		/// in each.
		/// </summary>
		public readonly int WORKCONTACTDETAILS_FIELDCOUNT = 16;

		/// <summary>
		/// Stays false until a caller sets TemplateLoaded, so values given to the array or DataRow
		/// constructors are stored at full length.
		/// </summary>
		private bool _templateLoaded = false;

		/// <summary>
		/// Starts as "0" so an instance never populated still exports "0" for this column.
		/// </summary>
		private string _inheritWorkAddress = "0";
		/// <summary>
		/// Company, department, job title and extension are held here because ContactDetails has no
		/// matching fields. The address and phone properties below write into inherited fields
		/// instead.
		/// </summary>
		private string _workCompany = string.Empty;
		private string _workDepartment = string.Empty;
		private string _workJobTitle = string.Empty;
		private string _workTelephoneExtension = string.Empty;
		/// <summary>
		/// Only Truncate shortens oversized values; the enum default and every other mode make a
		/// setter throw.
		/// </summary>
		private Configuration.LengthExceptionType _exceptionMode;


		/// <summary>
		/// Every limit starts at 0. Enabling checks before they are assigned empties all values in
		/// Truncate mode and rejects them in any other mode.
		/// </summary>
		public int INHERITWORKADDRESS_MAXLEN, WORKCOMPANY_MAXLEN, WORKCOUNTRY_MAXLEN, WORKDEPARTMENT_MAXLEN, WORKEMAIL_MAXLEN, WORKFAX_MAXLEN, WORKJOBTITLE_MAXLEN, WORKLOCALITY_MAXLEN, WORKPOSTCODE_MAXLEN, WORKPROPERTY_MAXLEN, WORKREGION_MAXLEN, WORKSTREET_MAXLEN, WORKTELEPHONE_MAXLEN, WORKTELEPHONEEXTENSION_MAXLEN, WORKTELEPHONETAPI_MAXLEN, WORKTOWN_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the WorkContactDetails class
		/// </summary>
		public WorkContactDetails()
		{
		}

		/// <summary>
		/// Initializes a new instance of the WorkContactDetails class
		/// </summary>
		/// <param name="values">An object array containing exactly 16 values</param>
		/// <remarks>
		/// The field count can be found by accessing the public field WORKCONTACTDETAILS_FIELDCOUNT
		/// </remarks>
		public WorkContactDetails(object[] values)
		{
			// Runs with checks off, so no limit or email verification applies to these values.
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the WorkContactDetails class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 16 columns</param>
		public WorkContactDetails(DataRow dr)
		{
			// The row must have exactly WORKCONTACTDETAILS_FIELDCOUNT columns and carry every name
			// read in Populate.
			Populate(dr);
		}

		/// <summary>
		/// Gets or sets the InheritWorkAddress column value
		/// </summary>
		public string InheritWorkAddress
		{
			get
			{
				return this._inheritWorkAddress;
			}
			set
			{
				// A null value is stored unchanged while checks are off, but throws on
				// value.Length once they are on.
				if (_templateLoaded)
				{
					if (value.Length <= INHERITWORKADDRESS_MAXLEN)
					{
						this._inheritWorkAddress = value;
					}
					else
					{
						// Example: INHERITWORKADDRESS_MAXLEN = 1 and "10" in Truncate mode stores
						// "1".
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._inheritWorkAddress = value.Substring(0, INHERITWORKADDRESS_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + INHERITWORKADDRESS_MAXLEN.ToString() + "for InheritWorkAddress");
					}
				}
				else
				{
					this._inheritWorkAddress = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkTown column value
		/// </summary>
		public string WorkTown
		{
			get
			{
				// Reads the town field inherited from ContactDetails, the same storage
				// HomeContactDetails uses for HomeTown.
				return this._town;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKTOWN_MAXLEN)
					{
						// Values exactly at the limit are kept whole; only longer ones are cut or
						// refused.
						this._town = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._town = value.Substring(0, WORKTOWN_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKTOWN_MAXLEN.ToString() + "for WorkTown");
					}
				}
				else
				{
					this._town = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkTelephoneTAPI column value
		/// </summary>
		public string WorkTelephoneTAPI
		{
			get
			{
				return this._telephoneTAPI;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKTELEPHONETAPI_MAXLEN)
					{
						this._telephoneTAPI = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._telephoneTAPI = value.Substring(0, WORKTELEPHONETAPI_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKTELEPHONETAPI_MAXLEN.ToString() + "for WorkTelephoneTAPI");
					}
				}
				else
				{
					this._telephoneTAPI = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkTelephoneExtension column value
		/// </summary>
		public string WorkTelephoneExtension
		{
			get
			{
				return this._workTelephoneExtension;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKTELEPHONEEXTENSION_MAXLEN)
					{
						// Extension has its own limit, separate from WORKTELEPHONE_MAXLEN. Cutting
						// one never affects the other.
						this._workTelephoneExtension = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._workTelephoneExtension = value.Substring(0, WORKTELEPHONEEXTENSION_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKTELEPHONEEXTENSION_MAXLEN.ToString() + "for WorkTelephoneExtension");
					}
				}
				else
				{
					this._workTelephoneExtension = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkTelephone column value
		/// </summary>
		public string WorkTelephone
		{
			get
			{
				return this._telephone;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKTELEPHONE_MAXLEN)
					{
						this._telephone = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._telephone = value.Substring(0, WORKTELEPHONE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKTELEPHONE_MAXLEN.ToString() + "for WorkTelephone");
					}
				}
				else
				{
					this._telephone = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkStreet column value
		/// </summary>
		public string WorkStreet
		{
			get
			{
				return this._street;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKSTREET_MAXLEN)
					{
						this._street = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._street = value.Substring(0, WORKSTREET_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKSTREET_MAXLEN.ToString() + "for WorkStreet");
					}
				}
				else
				{
					this._street = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkRegion column value
		/// </summary>
		public string WorkRegion
		{
			get
			{
				return this._region;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKREGION_MAXLEN)
					{
						this._region = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._region = value.Substring(0, WORKREGION_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKREGION_MAXLEN.ToString() + "for WorkRegion");
					}
				}
				else
				{
					this._region = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkProperty column value
		/// </summary>
		public string WorkProperty
		{
			get
			{
				return this._property;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKPROPERTY_MAXLEN)
					{
						this._property = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._property = value.Substring(0, WORKPROPERTY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKPROPERTY_MAXLEN.ToString() + "for WorkProperty");
					}
				}
				else
				{
					this._property = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkPostCode column value
		/// </summary>
		public string WorkPostCode
		{
			get
			{
				return this._postCode;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKPOSTCODE_MAXLEN)
					{
						this._postCode = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._postCode = value.Substring(0, WORKPOSTCODE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKPOSTCODE_MAXLEN.ToString() + "for WorkPostCode");
					}
				}
				else
				{
					this._postCode = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkLocality column value
		/// </summary>
		public string WorkLocality
		{
			get
			{
				return this._locality;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKLOCALITY_MAXLEN)
					{
						this._locality = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._locality = value.Substring(0, WORKLOCALITY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKLOCALITY_MAXLEN.ToString() + "for WorkLocality");
					}
				}
				else
				{
					this._locality = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkJobTitle column value
		/// </summary>
		public string WorkJobTitle
		{
			get
			{
				return this._workJobTitle;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKJOBTITLE_MAXLEN)
					{
						this._workJobTitle = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._workJobTitle = value.Substring(0, WORKJOBTITLE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKJOBTITLE_MAXLEN.ToString() + "for WorkJobTitle");
					}
				}
				else
				{
					this._workJobTitle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkFax column value
		/// </summary>
		public string WorkFax
		{
			get
			{
				return this._fax;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKFAX_MAXLEN)
					{
						this._fax = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._fax = value.Substring(0, WORKFAX_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKFAX_MAXLEN.ToString() + "for WorkFax");
					}
				}
				else
				{
					this._fax = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkEmail column value
		/// </summary>
		public string WorkEmail
		{
			get
			{
				return this._email;
			}
			set
			{
				// Character cleanup happens before the length test, so the limit is measured on
				// the cleaned text. The error message also shows the cleaned text, not the
				// original.
				string correctedValue = MeldaRen.Core.Utilities.Email.RemoveInvalidAsciiCharacters(value);

				if (_templateLoaded)
				{
					if (correctedValue.Length <= WORKEMAIL_MAXLEN)
					{
						// VerifyEmail sees only values that fit, or that have already been cut,
						// and only while the template is loaded.
						this._email = VerifyEmail(correctedValue);
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
						{
							this._email = VerifyEmail(correctedValue.Substring(0, WORKEMAIL_MAXLEN));
						}
						else
						{
							throw new ArgumentException("The length of \"" + correctedValue + "\" is longer than the maximum allowed of " + WORKEMAIL_MAXLEN.ToString() + "for WorkEmail");
						}
					}
				}
				else
				{
					// While checks are off the address gets cleanup only, with no VerifyEmail
					// call.
					this._email = correctedValue;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkDepartment column value
		/// </summary>
		public string WorkDepartment
		{
			get
			{
				return this._workDepartment;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKDEPARTMENT_MAXLEN)
					{
						this._workDepartment = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._workDepartment = value.Substring(0, WORKDEPARTMENT_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKDEPARTMENT_MAXLEN.ToString() + "for WorkDepartment");
					}
				}
				else
				{
					this._workDepartment = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkCountry column value
		/// </summary>
		public string WorkCountry
		{
			get
			{
				return this._country;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKCOUNTRY_MAXLEN)
					{
						this._country = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._country = value.Substring(0, WORKCOUNTRY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKCOUNTRY_MAXLEN.ToString() + "for WorkCountry");
					}
				}
				else
				{
					this._country = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the WorkCompany column value
		/// </summary>
		public string WorkCompany
		{
			get
			{
				return this._workCompany;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= WORKCOMPANY_MAXLEN)
					{
						this._workCompany = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._workCompany = value.Substring(0, WORKCOMPANY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + WORKCOMPANY_MAXLEN.ToString() + "for WorkCompany");
					}
				}
				else
				{
					this._workCompany = value;
				}
			}
		}

		/// <summary>
		/// Sets whether the maximum lengths of a WorkContactDetails object are enforced
		/// </summary>
		/// <remarks>
		/// Do not access this property directly
		/// </remarks>
		[System.Xml.Serialization.XmlIgnore()]
		public bool TemplateLoaded
		{
			// Write-only. Setting it does not revalidate fields already holding values.
			set { _templateLoaded = value; }
		}

		/// <summary>
		/// Sets the length validation mode to use
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public Configuration.LengthExceptionType ExceptionMode
		{
			// Consulted at each assignment, so it should be set before the values it is meant to
			// govern.
			set { _exceptionMode = value; }
		}

		/// <summary>
		/// Provides a generic implementation to populate the object
		/// </summary>
		/// <param name="values">An object array containing exactly 16 values</param>
		/// <remarks>
		/// The field count can be found by accessing the public field WORKCONTACTDETAILS_FIELDCOUNT
		/// </remarks>
		public void Populate(object[] values)
		{
			// Exact count required. Too many values are refused the same way as too few.
			if (values.Length==WORKCONTACTDETAILS_FIELDCOUNT)
			{
				try
				{
					// Index order differs from the order the properties are declared in. Only this
					// sequence, mirrored in ToArray, defines the layout.
					InheritWorkAddress = values[0].ToString();
					WorkCompany = values[1].ToString();
					WorkCountry = values[2].ToString();
					WorkDepartment = values[3].ToString();
					// The email slot is index 4. Moving it changes which value gets email cleanup
					// and verification.
					WorkEmail = values[4].ToString();
					WorkFax = values[5].ToString();
					WorkJobTitle = values[6].ToString();
					WorkLocality = values[7].ToString();
					WorkPostCode = values[8].ToString();
					WorkProperty = values[9].ToString();
					WorkRegion = values[10].ToString();
					WorkStreet = values[11].ToString();
					WorkTelephone = values[12].ToString();
					WorkTelephoneExtension = values[13].ToString();
					WorkTelephoneTAPI = values[14].ToString();
					WorkTown = values[15].ToString();
				}
				catch (Exception ex)
				{
					// Earlier assignments stay applied when a later setter throws, so the object
					// can be left part-filled.
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + WORKCONTACTDETAILS_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		/// <summary>
		/// Provides a generic implementation to populate the object
		/// </summary>
		/// <param name="dr">An datarow containing exactly 16 columns</param>
		public void Populate(DataRow dr)
		{
			// Tests the column total only. Extra columns cause rejection, and a missing name fails
			// on lookup even when the count matches.
			if(dr.ItemArray.Length==WORKCONTACTDETAILS_FIELDCOUNT)
			{
				try
				{
					// Null columns become "" through DBNull.ToString(), so they always pass the
					// length test.
					InheritWorkAddress = dr["InheritWorkAddress"].ToString();
					WorkCompany = dr["WorkCompany"].ToString();
					WorkCountry = dr["WorkCountry"].ToString();
					WorkDepartment = dr["WorkDepartment"].ToString();
					// The text is read by column name, so reordering the columns in the row does
					// not matter. The cleanup and checks in WorkEmail still apply.
					WorkEmail = dr["WorkEmail"].ToString();
					WorkFax = dr["WorkFax"].ToString();
					WorkJobTitle = dr["WorkJobTitle"].ToString();
					WorkLocality = dr["WorkLocality"].ToString();
					WorkPostCode = dr["WorkPostCode"].ToString();
					WorkProperty = dr["WorkProperty"].ToString();
					WorkRegion = dr["WorkRegion"].ToString();
					WorkStreet = dr["WorkStreet"].ToString();
					WorkTelephone = dr["WorkTelephone"].ToString();
					WorkTelephoneExtension = dr["WorkTelephoneExtension"].ToString();
					WorkTelephoneTAPI = dr["WorkTelephoneTAPI"].ToString();
					WorkTown = dr["WorkTown"].ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + WORKCONTACTDETAILS_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
			}
		}

		/// <summary>
		/// Returns all properties of this object as an object array
		/// </summary>
		/// <returns>An object array containing the properties of the object</returns>
		/// <remarks>
		/// The array size will normally be equal to the number of elements in a row
		/// from the corresponding database table
		/// 
		/// The field count can be found by accessing the public field WORKCONTACTDETAILS_FIELDCOUNT
		/// 
		/// </remarks>
		public object[] ToArray()
		{
			// Index order matches Populate(object[]), so ToArray output can be used to rebuild an
			// equal instance.
			object[] tempObject = new object[WORKCONTACTDETAILS_FIELDCOUNT];

			try
			{
				// Values are taken through the getters, which return stored fields with no further
				// checks, so limits changed after setting are not applied here.
				tempObject[0] = this.InheritWorkAddress;
				tempObject[1] = this.WorkCompany;
				tempObject[2] = this.WorkCountry;
				tempObject[3] = this.WorkDepartment;
				tempObject[4] = this.WorkEmail;
				tempObject[5] = this.WorkFax;
				tempObject[6] = this.WorkJobTitle;
				tempObject[7] = this.WorkLocality;
				tempObject[8] = this.WorkPostCode;
				tempObject[9] = this.WorkProperty;
				tempObject[10] = this.WorkRegion;
				tempObject[11] = this.WorkStreet;
				tempObject[12] = this.WorkTelephone;
				tempObject[13] = this.WorkTelephoneExtension;
				tempObject[14] = this.WorkTelephoneTAPI;
				tempObject[15] = this.WorkTown;
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message, ex.InnerException);
			}

			return tempObject;
		}
	}
}
