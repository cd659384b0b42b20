/*
 * Carries one sales line for a member across a service boundary: member and optional primary
 * member, names, account type, sales status and type, due date, description, amount, quantity,
 * total, invoice id and reference. Every value sits in a private field behind a property marked
 * DataMember, so all of them travel with the contract. The two KnownType attributes name the
 * StatusInd and TypeInd types used by SalesStatus and SalesType.
 */
using MeldaRen.Core.Constants.SaleInvoice;
using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Class that represents the Sales information for the given member.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MeldaRen.Core.Constants.SaleInvoice.StatusInd))]
    [KnownType(typeof(MeldaRen.Core.Constants.SaleInvoice.TypeInd))]
    public class MembersSalesInfo
    {
        /// <summary>
        /// There is one backing field per property; _salesRefrence backs SalesReference.
        /// </summary>
        private int _memberId;
        /// <summary>
        /// Nullable, so the primary member id can be absent, whereas the plain int MemberId always
        /// has a value and is zero when unset.
        /// </summary>
        private int? _primaryMemberId;
        private string _lastName;
        private string _firstName;
        /// <summary>
        /// Held as a raw int rather than an enum, so no range check applies and any int value
        /// round-trips unchanged.
        /// </summary>
        private int _accountTypeIndicator;
        /// <summary>
        /// StatusInd and TypeInd both come from MeldaRen.Core.Constants.SaleInvoice; SalesType
        /// spells out that namespace in full, while SalesStatus relies on the using directive.
        /// </summary>
        private StatusInd _salesStatus;
        private MeldaRen.Core.Constants.SaleInvoice.TypeInd _salesType;
        /// <summary>
        /// DueDate is non-nullable, so an unset date serializes as DateTime.MinValue.
        /// </summary>
        private DateTime _dueDate;
        private string _description;
        /// <summary>
        /// Amount, Quantity and Total are stored independently, and nothing here derives Total from
        /// the other two, so whoever fills the object must keep them consistent.
        /// </summary>
        private decimal _amount;
        private int _salesInvoiceId;
        private string _salesRefrence;
        private int _quantity;
        private decimal _total;

        [DataMember]
        public int MemberId
        {
            get
            {
                return _memberId;
            }

            set
            {
                _memberId = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary member identifier.
        /// </summary>
        /// <value>
        /// The primary member identifier.
        /// </value>
        [DataMember]
        public int? PrimaryMemberId
        {
            get
            {
                return _primaryMemberId;
            }

            set
            {
                _primaryMemberId = value;
            }
        }


        [DataMember]
        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                _lastName = value;
            }
        }

        [DataMember]
        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                _firstName = value;
            }
        }

        [DataMember]
        public int AccountTypeIndicator
        {
            get
            {
                return _accountTypeIndicator;
            }

            set
            {
                _accountTypeIndicator = value;
            }
        }

        [DataMember]
        public StatusInd SalesStatus
        {
            get
            {
                return _salesStatus;
            }

            set
            {
                _salesStatus = value;
            }
        }

        [DataMember]
        public MeldaRen.Core.Constants.SaleInvoice.TypeInd SalesType
        {
            get
            {
                return _salesType;
            }

            set
            {
                _salesType = value;
            }
        }

        [DataMember]
        public DateTime DueDate
        {
            get
            {
                return _dueDate;
            }

            set
            {
                _dueDate = value;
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

        [DataMember]
        public decimal Amount
        {
            get
            {
                return _amount;
            }

            set
            {
                _amount = value;
            }
        }

        [DataMember]
        public int SalesInvoiceId
        {
            get
            {
                return _salesInvoiceId;
            }

            set
            {
                _salesInvoiceId = value;
            }
        }

        /// <summary>
        /// With no Name given on DataMember, the serialized member name is the property name
        /// SalesReference, so renaming this property changes the contract while renaming the
        /// backing field does not.
        /// </summary>
        [DataMember]
        public string SalesReference
        {
            get
            {
                return _salesRefrence;
            }

            set
            {
                _salesRefrence = value;
            }
        }

        [DataMember]
        public int Quantity
        {
            get
            {
                return _quantity;
            }

            set
            {
                _quantity = value;
            }
        }

        [DataMember]
        public decimal Total
        {
            get
            {
                return _total;
            }

            set
            {
                _total = value;
            }
        }
    }
}
