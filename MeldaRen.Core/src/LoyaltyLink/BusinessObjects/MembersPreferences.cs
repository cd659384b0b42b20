using System;
using System.Data;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    /// <summary>
    /// Represents the MembersPreferences object. Contains values relevant to the current engine db. 
    /// Implements IMemberSegment.
    /// </summary>
    [Serializable]
    public class MembersPreferences : IMemberSegment
    {
        /// <summary>
        /// The number of fields for use during population e.g. valueArray / dataRow / etc.
        /// </summary>
        public readonly int MEMERBSPREFERENCES_FIELDCOUNT = 6;

        /* Set reasonable default values for those that need it during instantiation */
        private Byte _emailsForMktgInd = 0;
        private Byte _faxForMktgInd = 0;
        private Byte _mailsForMktgInd = 0;
        private Byte _sMSForMktgInd = 0;
        private Byte _telephonesForMktgInd = 0;
        private Byte _thirdPartyMktgInd = 0;

        /// <summary>
        /// Instantiates an instance of MembersPreferences.
        /// </summary>
        public MembersPreferences()
        {
            // default constructor
        }

        /// <summary>
        /// Instantiates an instance of MembersPreferences using the passed
        /// object[] array containing the fields and their values.
        /// </summary>
        /// <param name="values">Object containing field: values</param>
        public MembersPreferences(Object[] values)
        {
            // Throws ArgumentException unless the array has exactly MEMERBSPREFERENCES_FIELDCOUNT
            // entries, and a null array throws on the Length check.
            this.Populate(values);
        }

        /// <summary>
        /// Instantiates an instance of MembersPreferences using the passed DataRow.
        /// </summary>
        /// <param name="dr">DataRow containing MembersPreferences info</param>
        public MembersPreferences(System.Data.DataRow dr)
        {
            this.Populate(dr);
        }

        /// <summary>
        /// Gets or sets Email Marketing indicator.
        /// </summary>
        public byte EmailsForMktgInd
        {
            get { return this._emailsForMktgInd; }           
            set
            {
                // Only 0 and 1 are stored. Any other byte throws and leaves the previous value in
                // place. The same rule applies to all six indicators.
                if (value == 0 | value == 1)
                {
                    this._emailsForMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("EmailsForMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets Fax Marketing indicator.
        /// </summary>
        public byte FaxForMktgInd
        {
            get { return this._faxForMktgInd; }            
            set
            {
                if (value == 0 | value == 1)
                {
                    this._faxForMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("FaxForMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets Mail Marketing indicator.
        /// </summary>
        public byte MailsForMktgInd
        {
            get { return this._mailsForMktgInd; }            
            set
            {
                if (value == 0 | value == 1)
                {
                    this._mailsForMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("MailsForMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets SMS Marketing indicator.
        /// </summary>
        public byte SMSForMktgInd
        {
            get { return this._sMSForMktgInd; }            
            set
            {
                if (value == 0 | value == 1)
                {
                    this._sMSForMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("SMSForMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets Telephone Marketing indicator.
        /// </summary>
        public byte TelephonesForMktgInd
        {
            get { return this._telephonesForMktgInd; }            
            set
            {
                if (value == 0 | value == 1)
                {
                    this._telephonesForMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("TelephonesForMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets ThirdParty Marketing indicator.
        /// </summary>
        public byte ThirdPartyMktgInd
        {
            get { return this._thirdPartyMktgInd; }            
            set
            {
                if (value == 0 | value == 1)
                {
                    this._thirdPartyMktgInd = value;
                }
                else
                {
                    throw new ArgumentException("ThirdPartyMktgInd must be either 0 or 1. Value specified: " + value.ToString());
                }
            }
        }


        #region IMemberSegment Members

        /// <summary>
        /// Populate a MembersPreferences using the passed in object[] array.
        /// Expects fields values to be in the expected order.
        /// EmailsForMktgInd
        /// FaxForMktgInd
        /// MailsForMktgInd
        /// SMSForMktgInd
        /// TelephonesForMktgInd
        /// ThirdPartyMktgInd
        /// </summary>
        /// <param name="values">Object array containing field values</param>
        public void Populate(Object[] values)
        {
            // the number of fields in the array
            // must equal the number of fields for this object.
            if (values.Length == MEMERBSPREFERENCES_FIELDCOUNT)
            {
                try
                {
                    // Index order is fixed: 0 email, 1 fax, 2 mail, 3 SMS, 4 telephone, 5 third
                    // party. It must match ToArray so an array round-trips. A null entry leaves
                    // that flag at its current value, which is 0 on a new object.
                    if (values[0] != null) this.EmailsForMktgInd = (Byte)values[0];
                    // The (Byte) cast unboxes, so each entry must be a boxed byte. A boxed int
                    // such as 1 throws InvalidCastException even though the value is valid.
                    if (values[1] != null) this.FaxForMktgInd = (Byte)values[1];
                    if (values[2] != null) this.MailsForMktgInd = (Byte)values[2];
                    if (values[3] != null) this.SMSForMktgInd = (Byte)values[3];
                    if (values[4] != null) this.TelephonesForMktgInd = (Byte)values[4];
                    if (values[5] != null) this.ThirdPartyMktgInd = (Byte)values[5];
                }
                catch (Exception e)
                {
                    // Rethrown as a plain Exception carrying the original message and inner
                    // exception. Callers catching ArgumentException or InvalidCastException will
                    // not see those types here.
                    throw new Exception(e.Message, e.InnerException);
                }
            }
            else
            {
                // Reached for too many entries as well as too few. For example, 7 entries gives "6
                // is required and only 7 were provided".
                throw new ArgumentException("Incomplete field count, " + MEMERBSPREFERENCES_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
            }
        }

        /// <summary>
        /// Populate a MembersPreferences object using the passed in DataRow.
        /// </summary>
        /// <param name="dr">DataRow containing field values</param>
        public void Populate(System.Data.DataRow dr)
        {
            // A DBNull column leaves the flag unchanged. A row without the column makes the
            // DataRow indexer throw. Non-null values must come back as byte for the unboxing cast
            // to succeed.
            if (dr["EmailsForMktgInd"] != System.DBNull.Value)
                this.EmailsForMktgInd = (Byte)dr["EmailsForMktgInd"];

            if (dr["FaxForMktgInd"] != System.DBNull.Value)
                this.FaxForMktgInd = (Byte)dr["FaxForMktgInd"];

            if (dr["MailsForMktgInd"] != System.DBNull.Value)
                this.MailsForMktgInd = (Byte)dr["MailsForMktgInd"];

            if (dr["SMSForMktgInd"] != System.DBNull.Value)
                this.SMSForMktgInd = (Byte)dr["SMSForMktgInd"];

            if (dr["TelephonesForMktgInd"] != System.DBNull.Value)
                this.TelephonesForMktgInd = (Byte)dr["TelephonesForMktgInd"];

            if (dr["ThirdPartyMktgInd"] != System.DBNull.Value)
                this.ThirdPartyMktgInd = (Byte)dr["ThirdPartyMktgInd"];
        }

        /// <summary>
        /// Return an arrayt containing the object's properties.
        /// EmailsForMktgInd
        /// FaxForMktgInd
        /// MailsForMktgInd
        /// SMSForMktgInd
        /// TelephonesForMktgInd
        /// ThirdPartyMktgInd
        /// </summary>
        /// <returns>Return an arrayt containing the object's properties.</returns>
        public Object[] ToArray()
        {
            // The array length comes from the constant, so the six index assignments below must
            // stay in step with it.
            Object[] memersPrefrncs = new Object[this.MEMERBSPREFERENCES_FIELDCOUNT];

            try
            {
                /* Note: MEMERBSPREFERENCES_FIELDCOUNT defines the actual number of fields returned when a MembersPreferences object is converted to object array.
                 * If additional fields are added to MembersPreferences, increment the MEMERBSPREFERENCES_FIELDCOUNT and add a corresponding line below. */
                memersPrefrncs[0] = this.EmailsForMktgInd;
                // Same index order as Populate(Object[]), so passing this array back rebuilds an
                // equal object.
                memersPrefrncs[1] = this.FaxForMktgInd;
                memersPrefrncs[2] = this.MailsForMktgInd;
                memersPrefrncs[3] = this.SMSForMktgInd;
                memersPrefrncs[4] = this.TelephonesForMktgInd;
                memersPrefrncs[5] = this.ThirdPartyMktgInd;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }

            return memersPrefrncs;
        }
        #endregion
    }
}
