using System;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
	/// <summary>
	/// A class representing the web (connect) and kiosk login columns of a member row
	/// </summary>
	[Serializable()]
	public class ConnectAndKiosk : IMemberSegment
	{
		/// <summary>
		/// Number of values Populate expects and ToArray returns: the five login columns, then the
		/// secure password hash and its salt.
		/// </summary>
		public readonly int CONNECTANDKIOSK_FIELDCOUNT = 7;

		private bool _templateLoaded = false;

		private int _kioskLoginAttempts = 0;
		private string _loginID = string.Empty;
		private string _password = string.Empty;
		private short _pin = 0;
		private int _webLoginAttempts = 0;
		private string _securePassword = null;
		private string _securePasswordSalt = null;
		private Configuration.LengthExceptionType _exceptionMode;

		public int LOGINID_MAXLEN, PASSWORD_MAXLEN;

		/// <summary>
		/// Initializes a new instance of the ConnectAndKiosk class
		/// </summary>
		public ConnectAndKiosk()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ConnectAndKiosk class
		/// </summary>
		/// <param name="values">An object array containing exactly 7 values</param>
		public ConnectAndKiosk(object[] values)
		{
			Populate(values);
		}

		/// <summary>
		/// Initializes a new instance of the ConnectAndKiosk class
		/// </summary>
		/// <param name="dr">An datarow containing exactly 7 columns</param>
		public ConnectAndKiosk(DataRow dr)
		{
			Populate(dr);
		}

		public int KioskLoginAttempts
		{
			get { return this._kioskLoginAttempts; }
			set { this._kioskLoginAttempts = value; }
		}

		/// <summary>
		/// Gets or sets the LoginID column value
		/// </summary>
		public string LoginID
		{
			get
			{
				return this._loginID;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= LOGINID_MAXLEN)
					{
						this._loginID = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._loginID = value.Substring(0, LOGINID_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + LOGINID_MAXLEN.ToString() + "for LoginID");
					}
				}
				else
				{
					this._loginID = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Password column value
		/// </summary>
		public string Password
		{
			get
			{
				return this._password;
			}
			set
			{
				if (_templateLoaded)
				{
					if (value.Length <= PASSWORD_MAXLEN)
					{
						this._password = value;
					}
					else
					{
						if (_exceptionMode == Configuration.LengthExceptionType.Truncate)
							this._password = value.Substring(0, PASSWORD_MAXLEN);
						else
							throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + PASSWORD_MAXLEN.ToString() + "for Password");
					}
				}
				else
				{
					this._password = value;
				}
			}
		}

		public short PIN
		{
			get { return this._pin; }
			set { this._pin = value; }
		}

		public int WebLoginAttempts
		{
			get { return this._webLoginAttempts; }
			set { this._webLoginAttempts = value; }
		}

		/// <summary>
		/// Plain text of a new strong password. It is never stored as given: Member checks it
		/// against SecurePassword.MeetsComplexityRequirements, and ToArray sends its hash and salt.
		/// </summary>
		public string StrongPassword { get; set; }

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
			if (values.Length == CONNECTANDKIOSK_FIELDCOUNT)
			{
				try
				{
					KioskLoginAttempts = Convert.ToInt32(values[0]);
					LoginID = values[1].ToString();
					Password = values[2].ToString();
					PIN = Convert.ToInt16(values[3]);
					WebLoginAttempts = Convert.ToInt32(values[4]);
					_securePassword = values[5] == null || values[5] == DBNull.Value ? null : values[5].ToString();
					_securePasswordSalt = values[6] == null || values[6] == DBNull.Value ? null : values[6].ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + CONNECTANDKIOSK_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
			}
		}

		public void Populate(DataRow dr)
		{
			if (dr.ItemArray.Length == CONNECTANDKIOSK_FIELDCOUNT)
			{
				Populate(new object[]
					{
						dr["KioskLoginAttempts"], dr["LoginID"], dr["Password"], dr["PIN"],
						dr["WebLoginAttempts"], dr["SecurePassword"], dr["SecurePasswordSalt"]
					});
			}
			else
			{
				throw new ArgumentException("Incomplete field count, " + CONNECTANDKIOSK_FIELDCOUNT.ToString() + " is required and only " + dr.ItemArray.Length + " were provided");
			}
		}

		/// <summary>
		/// Values in the column order of MWS_UpdateMemberConnectAndKioskDetails, from
		/// @KioskLoginAttempts through @SecurePasswordSalt. A StrongPassword, when given, is hashed
		/// with a new salt; otherwise the hash and salt last populated are sent (null leaves them
		/// unset in the procedure).
		/// </summary>
		public object[] ToArray()
		{
			if (!string.IsNullOrEmpty(StrongPassword))
			{
				Meldaren.Core.HelperClasses.Bcrypt.PasswordHashResult hashed = Meldaren.Core.HelperClasses.Bcrypt.HashPassword(StrongPassword);
				_securePassword = hashed.Hash;
				_securePasswordSalt = hashed.Salt;
			}

			object[] tempObject = new object[CONNECTANDKIOSK_FIELDCOUNT];

			tempObject[0] = this.KioskLoginAttempts;
			tempObject[1] = this.LoginID;
			tempObject[2] = this.Password;
			tempObject[3] = this.PIN;
			tempObject[4] = this.WebLoginAttempts;
			tempObject[5] = _securePassword;
			tempObject[6] = _securePasswordSalt;

			return tempObject;
		}
	}
}
