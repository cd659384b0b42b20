/*
 * Holds one status record: an ID, a description, two colours in both integer and hex-string form,
 * several byte indicators and a row GUID. Only Id and Description are marked DataMember, so a
 * DataContractSerializer sends just those two and drops the others. The two methods use no field
 * of the instance. Each creates a DBStatuses and returns its list, so any instance can serve as
 * the caller.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using MeldaRen.Core.Data;


namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public class StatusesInfo
    {
        #region Private Variables

        private string _id;
        /// <summary>
        /// Starts as an empty string rather than null, so Description is non-null until something
        /// assigns null.
        /// </summary>
        private string _description = string.Empty;
        private Int32 _backColor;
        private byte _collectInvoicesInd;
        private byte _expiredInd;
        private Int32 _foreColor;
        private byte _freezeSubInd;
        private byte _prospectInd;
        /// <summary>
        /// Defaults to Guid.Empty until it is set.
        /// </summary>
        private Guid _rowguid = Guid.Empty;
        private string _backColorHex;
        private string _foreColorHex;

        #endregion 

        #region Public Properties
        /// <summary>
        /// Together with Description, this is the only property that is serialized.
        /// </summary>
        [DataMember]
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// The integer colour and BackColorHex are stored separately, and nothing here keeps them
        /// in sync. The same holds for ForeColor and ForeColorHex.
        /// </summary>
        public Int32 BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
            }
        }

        public byte CollectInvoicesInd
        {
            get
            {
                return _collectInvoicesInd;
            }
            set
            {
                _collectInvoicesInd = value;
            }
        }

        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public byte ExpiredInd
        {
            get
            {
                return _expiredInd;
            }
            set
            {
                _expiredInd = value;
            }
        }

        public Int32 ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
            }
        }

        public byte FreezeSubInd
        {
            get
            {
                return _freezeSubInd;
            }
            set
            {
                _freezeSubInd = value;
            }
        }

        public byte ProspectInd
        {
            get
            {
                return _prospectInd;
            }
            set
            {
                _prospectInd = value;
            }
        }

        public Guid rowguid
        {
            get
            {
                return _rowguid;
            }
            set
            {
                _rowguid = value;
            }
        }

        public string BackColorHex
        {
            get
            {
                return _backColorHex;
            }
            set
            {
                _backColorHex = value;
            }
        }

        public string ForeColorHex
        {
            get
            {
                return _foreColorHex;
            }
            set
            {
                _foreColorHex = value;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Delegates to a new DBStatuses on every call and passes its result straight back.
        /// </summary>
        public List<StatusesInfo> GetAllExpiredStatuses()
        {
            DBStatuses statusInfo = new DBStatuses();
            return statusInfo.GetAllExpiredStatuses();
        }

        public List<StatusesInfo> GetAllStatuses()
        {
            DBStatuses statusInfo = new DBStatuses();
            return statusInfo.GetAllStatuses();
        }

        #endregion
    }
}
