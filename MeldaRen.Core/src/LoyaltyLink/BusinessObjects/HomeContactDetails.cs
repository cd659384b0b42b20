using System;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing a row from the HomeContactDetails table
	/// </summary>
	[Serializable()]
	public class HomeContactDetails : ContactDetails, IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns. It must equal the number of
		/// assignments in each, and must change with them if a column is added or removed.
		/// </summary>
		public readonly int HOMECONTACTDETAILS_FIELDCOUNT = 14;

		/// <summary>
		/// Stays false until a caller sets TemplateLoaded. While false, every setter stores its
		/// value unchecked. The array and DataRow constructors run Populate before that flag can be
		/// set, so values loaded through them are never length-checked.
		/// </summary>
		private bool _templateLoaded = false;

		/// <summary>
		/// Starts as "0" rather than empty, so an instance never populated still exports "0" for
		/// this column.
		/// </summary>
		private string _inheritHomeAddress = "0";
		private string _mobileTelephone = string.Empty;
		private string _mobileTelephoneTAPI = string.Empty;
		/// <summary>
		/// Left unset, this holds the enum's default value. Only Truncate shortens an oversized
		/// value; every other mode makes the setter throw.
		/// </summary>
		private Configuration.LengthExceptionType _exceptionMode;


		/// <summary>
		/// All limits start at 0. If TemplateLoaded is set before these are filled in, every
		/// non-empty value counts as too long: it becomes an empty string in Truncate mode, and any
		/// other mode throws.
		/// </summary>
		public int HOMECOUNTRY_MAXLEN, HOMEEMAIL_MAXLEN, HOMEFAX_MAXLEN, HOMELOCALITY_MAXLEN, HOMEPOSTCODE_MAXLEN, HOMEPROPERTY_MAXLEN, HOMEREGION_MAXLEN, HOMESTREET_MAXLEN, HOMETELEPHONE_MAXLEN, HOMETELEPHONETAPI_MAXLEN, HOMETOWN_MAXLEN, INHERITHOMEADDRESS_MAXLEN, MOBILETELEPHONE_MAXLEN, MOBILETELEPHONETAPI_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the HomeContactDetails class
		/// </summary>
		public HomeContactDetails()
		{
		}

		/// <summary>
		/// Initializes a new instance of the HomeContactDetails class
		/// </summary>
		/// <param name="values">An object array containing exactly 14 values</param>
		/// <remarks>
		/// The field count can be found by accessing the public field HOMECONTACTDETAILS_FIELDCOUNT
		/// </remarks>
		public HomeContactDetails(object[] values)
		{
			// Values are assigned in array order with _templateLoaded still false, so they are
			// stored at whatever length they arrive.
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the HomeContactDetails class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 14 columns</param>
		public HomeContactDetails(DataRow dr)
		{
			// Columns are read by name, but the row must also have exactly
			// HOMECONTACTDETAILS_FIELDCOUNT columns or Populate throws.
			Populate(dr);
		}

		/// <summary>
		/// Gets or sets the HomeCountry column value
		/// </summary>
		public string HomeCountry
		{
			get
			{
				// The backing field comes from ContactDetails and is shared with the other address
				// properties there. This class only chooses which limit applies.
				return this._country;
			}
			set
			{
				// With checks off, a null value is stored as is. With checks on, a null value
				// fails on value.Length before any mode is looked at.
				if (_templateLoaded)
				{
					if (value.Length <= HOMECOUNTRY_MAXLEN)
					{
						this._country = value;
					}
					else
					{
						// Example: HOMECOUNTRY_MAXLEN = 5 and "ABCDEFG" in Truncate mode stores
						// "ABCDE"; in any other mode the whole assignment is refused.
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._country = value.Substring(0, HOMECOUNTRY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMECOUNTRY_MAXLEN.ToString() + "for HomeCountry");
					}
				}
				else
				{
					this._country = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeEmail column value
		/// </summary>
		public string HomeEmail
		{
			get
			{
				return this._email;
			}
			set
			{
				// Cleaning runs before the length test, so the limit applies to the cleaned text
				// and not to what the caller passed in. It also runs when checks are off.
				string correctedValue = MeldaRen.Core.Utilities.Email.RemoveInvalidAsciiCharacters(value);

				if (_templateLoaded)
				{
					if (correctedValue.Length <= HOMEEMAIL_MAXLEN)
					{
						// VerifyEmail is only reached when the template is loaded. With checks
						// off, the cleaned value is stored without it.
						this._email = VerifyEmail(correctedValue);
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
						{
							this._email = VerifyEmail(correctedValue.Substring(0, HOMEEMAIL_MAXLEN));
						}
						else
						{
							throw new ArgumentException("The length of \"" + correctedValue + "\" is longer than the maximum allowed of " + HOMEEMAIL_MAXLEN.ToString() + "for HomeEmail");
						}
					}
				}
				else
				{
					// No VerifyEmail here: while the template is unloaded, the only change made to
					// an address is the character cleanup.
					this._email = correctedValue;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeFax column value
		/// </summary>
		public string HomeFax
		{
			get
			{
				return this._fax;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMEFAX_MAXLEN)
					{
						this._fax = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._fax = value.Substring(0, HOMEFAX_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMEFAX_MAXLEN.ToString() + "for HomeFax");
					}
				}
				else
				{
					this._fax = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeLocality column value
		/// </summary>
		public string HomeLocality
		{
			get
			{
				return this._locality;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMELOCALITY_MAXLEN)
					{
						this._locality = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._locality = value.Substring(0, HOMELOCALITY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMELOCALITY_MAXLEN.ToString() + "for HomeLocality");
					}
				}
				else
				{
					this._locality = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomePostCode column value
		/// </summary>
		public string HomePostCode
		{
			get
			{
				return this._postCode;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMEPOSTCODE_MAXLEN)
					{
						this._postCode = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._postCode = value.Substring(0, HOMEPOSTCODE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMEPOSTCODE_MAXLEN.ToString() + "for HomePostCode");
					}
				}
				else
				{
					this._postCode = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeProperty column value
		/// </summary>
		public string HomeProperty
		{
			get
			{
				return this._property;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMEPROPERTY_MAXLEN)
					{
						this._property = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._property = value.Substring(0, HOMEPROPERTY_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMEPROPERTY_MAXLEN.ToString() + "for HomeProperty");
					}
				}
				else
				{
					this._property = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeRegion column value
		/// </summary>
		public string HomeRegion
		{
			get
			{
				return this._region;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMEREGION_MAXLEN)
					{
						this._region = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._region = value.Substring(0, HOMEREGION_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMEREGION_MAXLEN.ToString() + "for HomeRegion");
					}
				}
				else
				{
					this._region = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeStreet column value
		/// </summary>
		public string HomeStreet
		{
			get
			{
				return this._street;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMESTREET_MAXLEN)
					{
						this._street = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._street = value.Substring(0, HOMESTREET_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMESTREET_MAXLEN.ToString() + "for HomeStreet");
					}
				}
				else
				{
					this._street = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeTelephone column value
		/// </summary>
		public string HomeTelephone
		{
			get
			{
				return this._telephone;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMETELEPHONE_MAXLEN)
					{
						this._telephone = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._telephone = value.Substring(0, HOMETELEPHONE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMETELEPHONE_MAXLEN.ToString() + "for HomeTelephone");
					}
				}
				else
				{
					this._telephone = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeTelephoneTAPI column value
		/// </summary>
		public string HomeTelephoneTAPI
		{
			get
			{
				return this._telephoneTAPI;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMETELEPHONETAPI_MAXLEN)
					{
						this._telephoneTAPI = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._telephoneTAPI = value.Substring(0, HOMETELEPHONETAPI_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMETELEPHONETAPI_MAXLEN.ToString() + "for HomeTelephoneTAPI");
					}
				}
				else
				{
					this._telephoneTAPI = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HomeTown column value
		/// </summary>
		public string HomeTown
		{
			get
			{
				return this._town;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= HOMETOWN_MAXLEN)
					{
						this._town = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._town = value.Substring(0, HOMETOWN_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + HOMETOWN_MAXLEN.ToString() + "for HomeTown");
					}
				}
				else
				{
					this._town = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the InheritHomeAddress column value
		/// </summary>
		public string InheritHomeAddress
		{
			get
			{
				return this._inheritHomeAddress;
			}
			set
			{
				if (_templateLoaded)
				{
					// This field shares the length rule of the other columns; nothing here checks
					// that the value is "0" or any other particular value.
					if (value.Length <= INHERITHOMEADDRESS_MAXLEN)
					{
						this._inheritHomeAddress = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._inheritHomeAddress = value.Substring(0, INHERITHOMEADDRESS_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + INHERITHOMEADDRESS_MAXLEN.ToString() + "for InheritHomeAddress");
					}
				}
				else
				{
					this._inheritHomeAddress = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the MobileTelephone column value
		/// </summary>
		public string MobileTelephone
		{
			get
			{
				return this._mobileTelephone;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= MOBILETELEPHONE_MAXLEN)
					{
						this._mobileTelephone = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._mobileTelephone = value.Substring(0, MOBILETELEPHONE_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + MOBILETELEPHONE_MAXLEN.ToString() + "for MobileTelephone");
					}
				}
				else
				{
					this._mobileTelephone = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the MobileTelephoneTAPI column value
		/// </summary>
		public string MobileTelephoneTAPI
		{
			get
			{
				return this._mobileTelephoneTAPI;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= MOBILETELEPHONETAPI_MAXLEN)
					{
						this._mobileTelephoneTAPI = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._mobileTelephoneTAPI = value.Substring(0, MOBILETELEPHONETAPI_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + MOBILETELEPHONETAPI_MAXLEN.ToString() + "for MobileTelephoneTAPI");
					}
				}
				else
				{
					this._mobileTelephoneTAPI = value;
				}
			}
		}

		/// <summary>
		/// Sets whether the maximum lengths of a HomeContactDetails object are enforced
		/// </summary>
		/// <remarks>
		/// Do not access this property directly
		/// </remarks>
		[System.Xml.Serialization.XmlIgnore()]
		public bool TemplateLoaded
		{
			// Write-only. Turning checks on does not recheck values already stored, which keep
			// whatever length they had.
			set { _templateLoaded = value; }
		}

		/// <summary>
		/// Sets the length validation mode to use
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public Configuration.LengthExceptionType ExceptionMode
		{
			// Read at each assignment, so a change affects only later sets and leaves stored
			// values untouched.
			set { _exceptionMode = value; }
		}

		/// <summary>
		/// Provides a generic implementation to populate the object
		/// </summary>
		/// <param name="values">An object array containing exactly 14 values</param>
		/// <remarks>
		/// The field count can be found by accessing the public field HOMECONTACTDETAILS_FIELDCOUNT
		/// </remarks>
		public void Populate(object[] values)
		{
			// The count must match exactly. A longer array is refused as well, even though its
			// message says "only N were provided".
			if (values.Length==HOMECONTACTDETAILS_FIELDCOUNT)
			{
				try
				{
					// Index order here defines the array layout and must stay in step with
					// ToArray, or a round trip moves values between columns. A null element throws
					// on ToString.
					HomeCountry = values[0].ToString();
					HomeEmail = values[1].ToString();
					HomeFax = values[2].ToString();
					HomeLocality = values[3].ToString();
					HomePostCode = values[4].ToString();
					HomeProperty = values[5].ToString();
					HomeRegion = values[6].ToString();
					HomeStreet = values[7].ToString();
					HomeTelephone = values[8].ToString();
					HomeTelephoneTAPI = values[9].ToString();
					HomeTown = values[10].ToString();
					InheritHomeAddress = values[11].ToString();
					MobileTelephone = values[12].ToString();
					MobileTelephoneTAPI = values[13].ToString();
				}
				catch (Exception ex)
				{
					// Fields assigned before a failing setter keep their new values; nothing is
					// rolled back.
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + HOMECONTACTDETAILS_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		/// <summary>
		/// Provides a generic implementation to populate the object
		/// </summary>
		/// <param name="dr">An datarow containing exactly 14 columns</param>
		public void Populate(DataRow dr)
		{
			// The count test uses the row's column total, not the names. A row with all 14 names
			// plus one extra column is refused, and a row of the right size missing one of these
			// names fails on lookup.
			if(dr.ItemArray.Length==HOMECONTACTDETAILS_FIELDCOUNT)
			{
				try
				{
					// DBNull.ToString() gives an empty string, so a null column arrives as "" and
					// passes any length limit.
					this.HomeCountry = dr["HomeCountry"].ToString();
					this.HomeEmail = dr["HomeEmail"].ToString();
					this.HomeFax = dr["HomeFax"].ToString();
					this.HomeLocality = dr["HomeLocality"].ToString();
					this.HomePostCode = dr["HomePostCode"].ToString();
					this.HomeProperty = dr["HomeProperty"].ToString();
					this.HomeRegion = dr["HomeRegion"].ToString();
					this.HomeStreet = dr["HomeStreet"].ToString();
					this.HomeTelephone = dr["HomeTelephone"].ToString();
					this.HomeTelephoneTAPI = dr["HomeTelephoneTAPI"].ToString();
					this.HomeTown = dr["HomeTown"].ToString();
					this.InheritHomeAddress = dr["InheritHomeAddress"].ToString();
					this.MobileTelephone = dr["MobileTelephone"].ToString();
					this.MobileTelephoneTAPI = dr["MobileTelephoneTAPI"].ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + HOMECONTACTDETAILS_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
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
		/// The field count can be found by accessing the public field HOMECONTACTDETAILS_FIELDCOUNT
		/// 
		/// </remarks>
		public object[] ToArray()
		{
			// The slots follow the same index order Populate(object[]) reads, so the result can be
			// fed straight back in.
			object[] tempObject = new object[HOMECONTACTDETAILS_FIELDCOUNT];

			try
			{
				// Getters only return fields, so this block returns whatever is stored, including
				// null for a property set to null while checks were off.
				tempObject[0] = this.HomeCountry;
				tempObject[1] = this.HomeEmail;
				tempObject[2] = this.HomeFax;
				tempObject[3] = this.HomeLocality;
				tempObject[4] = this.HomePostCode;
				tempObject[5] = this.HomeProperty;
				tempObject[6] = this.HomeRegion;
				tempObject[7] = this.HomeStreet;
				tempObject[8] = this.HomeTelephone;
				tempObject[9] = this.HomeTelephoneTAPI;
				tempObject[10] = this.HomeTown;
				tempObject[11] = this.InheritHomeAddress;
				tempObject[12] = this.MobileTelephone;
				tempObject[13] = this.MobileTelephoneTAPI;
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message, ex.InnerException);
			}

			return tempObject;
		}
	}
}
