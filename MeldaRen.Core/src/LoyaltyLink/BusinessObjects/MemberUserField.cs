using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using System.Globalization;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    /// <summary>
    /// Represents MemberUserField objects.
    /// </summary>
    [Serializable]
    public class MemberUserField
    {
        /// <summary>
        /// All state lives in this field, and binary serialization does not write it.
        /// </summary>
        [NonSerialized]
        private MemberUserFieldBase _memberUserFieldBase;

        #region Constructors
        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in fieldArray
        /// containing the fields and their values.
        /// </summary>
        /// <param name="values">Object[] containing field:value</param>
        public MemberUserField(object[] values, bool templateLoaded)
        {
            // templateLoaded decides whether Val is checked against length and TypeInd while the
            // array is applied.
            this._memberUserFieldBase = new MemberUserFieldBase(values, templateLoaded);
        }

        /// <summary>
        /// Instantiates an instance of MemberUserField.
        /// </summary>
        public MemberUserField()
        {
            this._memberUserFieldBase = new MemberUserFieldBase();
        }

        /// <summary>
        /// Instantiates an instance of MemberUserField.
        /// </summary>
        /// <param name="templateLoaded">Indicates that the template or manual constructor was used.</param>
        public MemberUserField(bool templateLoaded)
        {
            this._memberUserFieldBase = new MemberUserFieldBase(templateLoaded);
        }

        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in DataRow.
        /// The object's properties will be populated according to the values contained
        /// in the DataRow.
        /// </summary>
        /// <param name="dr">DataRow containing field values</param>
        public MemberUserField(System.Data.DataRow dr, Dictionary<int, List<string>> options)
        {
            // The DataRow path always turns template checking off. See Populate(DataRow, options).
            this._memberUserFieldBase = new MemberUserFieldBase(dr, options);
        }

        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in fieldArray
        /// containing the fields and their values.
        /// </summary>
        /// <param name="values">Object[] containing field:value</param>
        public MemberUserField(object[] values)
        {
            this._memberUserFieldBase = new MemberUserFieldBase(values);
        }
        #endregion

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public short ID
        {
            get
            {
                return this._memberUserFieldBase.ID;
            }
            set
            {
                this._memberUserFieldBase.ID = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return this._memberUserFieldBase.Description;
            }
            set
            {
                this._memberUserFieldBase.Description = value;
            }
        }

        /// <summary>
        /// Gets or sets the type ind.
        /// </summary>
        public byte TypeInd
        {
            get
            {
                return this._memberUserFieldBase.TypeInd;
            }
            set
            {
                this._memberUserFieldBase.TypeInd = value;
            }
        }

        /// <summary>
        /// Gets the options for a multiple choice type userfield.
        /// </summary>
        public List<string> Options
        {
            get
            {
                return this._memberUserFieldBase.Options;
            }
            set
            {
                this._memberUserFieldBase.Options = value;
            }
        }

        /// <summary>
        /// Gets or sets the val.
        /// </summary>
        public string Val
        {
            get
            {
                return this._memberUserFieldBase.Val;
            }
            set
            {
                this._memberUserFieldBase.Val = value;
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return this._memberUserFieldBase.DefaultValue;
            }
            set
            {
                this._memberUserFieldBase.DefaultValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the default type ind.
        /// </summary>
        public byte DefaultTypeInd
        {
            get
            {
                return this._memberUserFieldBase.DefaultTypeInd;
            }
            set
            {
                this._memberUserFieldBase.DefaultTypeInd = value;
            }
        }

        /// <summary>
        /// Gets or sets the Culture Info used to evaluate a currency type.
        /// </summary>
        [XmlIgnore]
        public CultureInfo CultureInfo
        {
            get
            {
                return this._memberUserFieldBase.BaseCultureInfo;
            }
            set
            {
                this._memberUserFieldBase.BaseCultureInfo = value;
            }
        }
    }

    /// <summary>
    /// Member user field object. Inherits UserFieldBase and implements IMemberSegment.
    /// UserField object containing a value but missing specific user field values such as options, etc.
    /// </summary>
    public class MemberUserFieldBase : UserFieldBase, IMemberSegment
    {
        /// <summary>
        /// The Culture Info used to evaluate a currency type.
        /// </summary>
        public CultureInfo BaseCultureInfo;

        /// <summary>
        /// The minimum number of fields for use during population e.g. valueArray / dataRow / etc.
        /// </summary>
        public readonly int MEMBERUSERFIELD_MINFIELDCOUNT = 6;
        /// <summary>
        /// The maximum length for the value.
        /// </summary>
        public readonly int VAL_MAXLEN = 255;

        /// <summary>
        /// Defaults to true, so constructors that take no flag validate Val when it is set.
        /// </summary>
        private bool _templateLoaded = true;
        private string _val = String.Empty;

        #region Constructors
        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in fieldArray
        /// containing the fields and their values.
        /// </summary>
        /// <param name="values">Object[] containing field:value</param>
        public MemberUserFieldBase(object[] values, bool templateLoaded)
        {
            this._templateLoaded = templateLoaded;

            this.Populate(values);
        }

        /// <summary>
        /// Instantiates an instance of MemberUserFieldBase.
        /// </summary>
        public MemberUserFieldBase()
        {
        }

        /// <summary>
        /// Instantiates an instance of MemberUserFieldBase.
        /// </summary>
        /// <param name="templateLoaded">Indicates that the template or manual constructor was used.</param>
        public MemberUserFieldBase(bool templateLoaded)
        {
            this._templateLoaded = templateLoaded;
        }

        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in DataRow.
        /// The object's properties will be populated according to the values contained
        /// in the DataRow.
        /// </summary>
        /// <param name="dr">DataRow containing field values</param>
        public MemberUserFieldBase(System.Data.DataRow dr, Dictionary<int, List<string>> options)
        {
            this.Populate(dr, options);
        }

        /// <summary>
        /// Instantiate an instance of MemberUserField using the passed in fieldArray
        /// containing the fields and their values.
        /// </summary>
        /// <param name="values">Object[] containing field:value</param>
        public MemberUserFieldBase(object[] values)
        {
            this.Populate(values);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the val.
        /// </summary>
        public string Val
        {
            get
            {
                return this._val;
            }
            set
            {
                //when setting value...check against the template 
                //-don't perform check if a template has not been loaded
                if (String.IsNullOrEmpty(value))
                {
                    this._val = null;
                }
                else
                {
                    // With no template loaded, any string is stored unchecked. With a template,
                    // values longer than VAL_MAXLEN (255) throw, and shorter ones are checked
                    // against TypeInd.
                    if (this._templateLoaded)
                    {
                        //check for max length
                        if (value.Length <= this.VAL_MAXLEN)
                        {
                            //check against the type
                            ValidateValAgainstType(value);
                        }
                        else
                        {
                            throw new ArgumentException("The maximum length allowed for Val is '" + this.VAL_MAXLEN.ToString() + "'. Length submitted: " + value.Length.ToString());
                        }
                    }
                }

                this._val = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Populate a MemberUserField object using the passed in DataRow.
        /// </summary>
        /// <param name="dr">DataRow containing field values</param>
        private void Populate(System.Data.DataRow dr, Dictionary<int, List<string>> options)
        {
            // Rows come from the database and are stored without validation. The flag stays false
            // afterwards, so later Val assignments on this object are not checked either.
            this._templateLoaded = false;

            //handle UserFieldId = NULL explicitly
            if (dr["UserFieldId"] == System.DBNull.Value)
            {
                //no UserFieldId found...set to -1
                this.ID = -1;
            }
            else
            {
                // A null UserFieldId sets ID to -1 and leaves every other property at its default.
                // Convert.To* accepts any convertible numeric type, unlike the unboxing casts in
                // Populate(object[]). A DBNull in Description, Val or DefaultValue becomes an
                // empty string, while DBNull in TypeInd or DefaultTypeInd throws.
                this.ID = Convert.ToInt16(dr["UserFieldId"]);
                this.Description = Convert.ToString(dr["Description"]);
                // The TypeInd setter rejects values above 7, so a row with a larger type throws
                // here.
                this.TypeInd = Convert.ToByte(dr["TypeInd"]);
                this.Val = Convert.ToString(dr["Val"]);
                this.DefaultValue = Convert.ToString(dr["DefaultValue"]);
                this.DefaultTypeInd = Convert.ToByte(dr["DefaultTypeInd"]);

                //if UserFieldType = "Options" then get the Options...
                if (this.TypeInd == 1 && options.ContainsKey(this.ID))
                {
                    // Only type 1 (Options) fields with an entry for this ID get options. The
                    // dictionary's list instance itself is assigned, not a copy.
                    this.Options = options[this.ID];
                }
            }
        }

        /// <summary>
        /// Populate a MemberUserField using the passed in object[] array.
        /// Expects fields values to be in the expected comma delimited order.
        /// Description,ID,TypeInd,Val,DefaultValue,DefaultTypeInd (expects these fields to be first and in this order!)
        /// </summary>
        /// <param name="values">Object array containing field values</param>
        public void Populate(object[] values)
        {
            // the number of fields in the array
            // must be greater than or equal to the minimum number of fields for this object.
            if (!(values.Length < this.MEMBERUSERFIELD_MINFIELDCOUNT))
            {
                /* Note: If additional fields are added to MemberUserField, increment the MEMBERUSERFIELD_MINFIELDCOUNT above and here. */
                try
                {
                    if (values[0] != null)
                        this.Description = values[0].ToString();

                    if (values[1] != null)
                        this.ID = (Int16)values[1];

                    if (values[2] != null)
                        this.TypeInd = (Byte)values[2];

                    // TypeInd is assigned before Val so that, with a template loaded, Val is
                    // validated against the new type rather than the previous one.
                    if (values[3] != null)
                        this.Val = values[3].ToString();

                    if (values[4] != null)
                        this.DefaultValue = values[4].ToString();

                    if (values[5] != null)
                        this.DefaultTypeInd = (Byte)values[5];

                    //any further fields are the Options
                    if (values.Length > this.MEMBERUSERFIELD_MINFIELDCOUNT)
                    {
                        // Entries past the sixth are accepted only for type 1. Null extras are
                        // skipped. New options are appended to any existing list, so populating
                        // twice accumulates them.
                        if (this.TypeInd == 1)
                        {
                            //everything else is considered an option
                            for (int i = this.MEMBERUSERFIELD_MINFIELDCOUNT; i < values.Length; i++)
                            {
                                if (this.Options == null)
                                {
                                    this.Options = new List<string>();
                                }
                                if (values[i] != null)
                                {
                                    this.Options.Add(values[i].ToString());
                                }
                            }
                        }
                        else
                        {
                            // Thrown inside the try, so the caller receives it rewrapped as a
                            // plain Exception.
                            throw new ArgumentException("Options have been specified but the typeInd is not set to options");
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
            else
            {
                // Only too few entries fail. Extra entries are handled above as options.
                throw new ArgumentException("Incomplete field count, " + this.MEMBERUSERFIELD_MINFIELDCOUNT.ToString() + " is required as a minimum and only " + values.Length + " were provided");
            }
        }

        /// <summary>
        /// Returns an object array containing the object's properties.
        /// Description,ID,TypeInd,Val and Options (and their values if applicable)
        /// </summary>
        /// <returns>Object array containing the object's properties.</returns>
        public Object[] ToArray()
        {
            List<Object> memberUsrFld = new List<object>();

            try
            {
                /* Note: If additional fields are added to MemberUserField, add a corresponding line below. */
                memberUsrFld.Add(this.Description);
                // Layout is Description, ID, TypeInd, Val, then each option in list order.
                // DefaultValue and DefaultTypeInd are not included.
                memberUsrFld.Add(this.ID);
                memberUsrFld.Add(this.TypeInd);
                memberUsrFld.Add(this.Val);

                if (this.Options != null)
                {
                    //add the options also...
                    for (int i = 0; i < this.Options.Count; i++)
                    {
                        memberUsrFld.Add(this.Options[i]);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }

            return memberUsrFld.ToArray();
        }

        /// <summary>
        /// Validate the Val string against the mandated type.
        /// </summary>
        /// <param name="value"></param>
        private void ValidateValAgainstType(string value)
        {
            decimal tempVal = new decimal(); //used to execute the Decimal parse - not for assignment

            switch (this.TypeInd)
            {
                // Types 0, 1, 2, 5, 6 and 7 accept any string that passed the 255 length check.
                // Type values above 7 never reach here because the TypeInd setter rejects them.
                case 0: //Boolean
                    break;
                case 1: //Options
                    break;
                case 2: //Free text
                    break;
                case 3: //Decimal
                    // Parsed with the thread's current culture. For example, "1,234.5" passes
                    // under an English culture, because thousands separators and exponents are
                    // allowed.
                    if (!IsNumeric(value, out tempVal, CultureInfo.CurrentCulture))
                        throw new ArgumentException("Value specified [" + value + "] is not numeric.");
                    break;
                case 4: //Currency
                    if (this.BaseCultureInfo == null)
                    {
                        // With no culture set, the current culture is used and the value is capped
                        // at 9999999999999 (13 nines). "10000000000000" is rejected, while "-5"
                        // passes.
                        if (!IsNumeric(value, out tempVal, CultureInfo.CurrentCulture) || tempVal > 9999999999999M)
                            throw new ArgumentException("Value specified [" + value + "] is not valid currency value.");
                    }
                    else
                    {
                        decimal parsedValue;
                        // With a culture set, NumberStyles.Currency is used and no upper bound is
                        // applied.
                        bool success = Decimal.TryParse(value, NumberStyles.Currency, this.BaseCultureInfo, out parsedValue);
                        if (!success)
                            throw new ArgumentException("Value specified [" + value + "] is not valid currency value.");
                    }

                    break;
                case 5: //Date
                    break;
                case 6: //Time
                    break;
                case 7: //DateTime
                    break;
            }
        }

        /// <summary>
        /// Check if string is numeric according to the passed culture info.
        /// </summary>
        /// <param name="value">string to parse</param>
        /// <param name="parsedVal">decimal parsed</param>
        /// <param name="culture">culture info to use</param>
        /// <returns>Returns true or false</returns>
        internal bool IsNumeric(string value, out decimal parsedVal, CultureInfo culture)
        {
            NumberStyles nsStyle;
            nsStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent | NumberStyles.AllowCurrencySymbol;
            // Trims the value first. The leading and trailing white flags would also accept the
            // padding.
            string toTest = value.Trim();

            if (!decimal.TryParse(toTest, nsStyle, culture, out parsedVal))
                return false;
            else
                return true;
        }
        #endregion
    }
}
