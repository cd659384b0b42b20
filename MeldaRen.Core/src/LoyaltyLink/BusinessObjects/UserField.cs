using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    /// <summary>
    /// Represents the complete UserField object. Includes its Options and Default Values.
    /// Mainly used to reflect changes in the database.
    /// </summary>
    [Serializable]
    public class UserField
    {
        /// <summary>
        /// Excluded from binary serialization, and all of this wrapper's properties read through
        /// it.
        /// </summary>
        [NonSerialized]
        private UserFieldBase _userFieldBase;

        public UserField()
        {
            this._userFieldBase = new UserFieldBase();
        }

        /// <summary>
        /// Gets or sets the user field id.
        /// </summary>
        public short ID
        {
            get
            {
                return this._userFieldBase.ID;
            }
            set
            {
                this._userFieldBase.ID = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return this._userFieldBase.Description;
            }
            set
            {
                this._userFieldBase.Description = value;
            }
        }

        /// <summary>
        /// Gets or sets the type ind (data type indicator).
        /// </summary>
        public byte TypeInd
        {
            get
            {
                return this._userFieldBase.TypeInd;
            }
            set
            {
                this._userFieldBase.TypeInd = value;
            }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public List<string> Options
        {
            get
            {
                return this._userFieldBase.Options;
            }
            set
            {
                this._userFieldBase.Options = value;
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return this._userFieldBase.DefaultValue;
            }
            set
            {
                this._userFieldBase.DefaultValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the default type ind.
        /// </summary>
        public byte DefaultTypeInd
        {
            get
            {
                return this._userFieldBase.DefaultTypeInd;
            }
            set
            {
                this._userFieldBase.DefaultTypeInd = value;
            }
        }
    }

    /// <summary>
    /// Represents the base UserField object.
    /// </summary>
    public class UserFieldBase
    {
        private Int16 _ID = 0;
        private string _description = String.Empty;
        private Byte _typeInd = 0;
        /// <summary>
        /// Null until assigned. Populate(object[]) creates the list lazily when options arrive.
        /// </summary>
        private List<string> _options = null;

        private string _defaultValue = String.Empty;
        private Byte _defaultTypeInd = 0;

        #region Properties
        public readonly int TYPEIND_MAXVAL = 7;
        #endregion

        
        /// <summary>
        /// Gets or sets the user field id.
        /// </summary>
        public Int16 ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        
        /// <summary>
        /// Gets or sets the type ind (defines the underlying data type).
        /// </summary>
        public Byte TypeInd
        {
            get { return this._typeInd; }
            set 
            {
                // A byte is never below 0, so only the upper bound TYPEIND_MAXVAL (7) can fail.
                // Values 0 to 7 match the cases handled in ValidateValAgainstType.
                if (value >= 0 & value <= this.TYPEIND_MAXVAL)
                {
                    this._typeInd = value;
                }
                else
                {
                    throw new ArgumentException("TypeInd must be between 0 and " + this.TYPEIND_MAXVAL.ToString() + ". Value entered: " + value.ToString());
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public List<string> Options
        {
            get { return this._options; }
            set { this._options = value; }
        }
        
        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public string DefaultValue
        {
            get { return this._defaultValue; }
            set { this._defaultValue = value; }
        }

        /// <summary>
        /// Gets or sets the default type ind.
        /// </summary>
        public Byte DefaultTypeInd
        {
            get { return this._defaultTypeInd; }
            // Unlike TypeInd, this accepts any byte without a range check.
            set { this._defaultTypeInd = value; }
        }
    }
}
