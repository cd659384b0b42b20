using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Bank and card details sent over WCF; each DataMember is part of the wire contract, so
    /// renaming one breaks clients.
    /// </summary>
    [DataContract]
    public class AccountDetails
    {
        public enum AuddisActions
        {
            NoAction = 0,
            Required = 1
        }

        /// <summary>
        /// The values start at 1, so a default of zero does not match any action.
        /// </summary>
        public enum Actions
        {
            Insert = 1,
            Update = 2,
            Upsert = 3,
            Delete = 4
        }

        /// <summary>
        /// The staff either authorising or writing on behalf (providing paper copy)
        /// </summary>
        [DataMember]
        public int MemberId { get; set; }

        /// <summary>
        /// The name of the member
        /// </summary>
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// The bank account number (if being supplied - see EFT System for details)
        /// </summary>
        [DataMember]
        public string AccountNumber { get; set; }

        /// <summary>
        /// A value of 1 means UK account details (bank account number is 8 digits and bank sort code is 6 digits).
        /// A value of 2 means RoIr account details (bank account number is 8 digits and bank sort code is 8 digits).
        /// A value of 4 means IBAN and BIC account details (bank account number is 24 digits and bank sort code is 8 digits).
        /// A value of 8 means Debit or Credit Card details.
        /// The allowable value combinations are:
        /// .	1 (means only UK account details are supplied)
        /// .	2 (means only RoIr account details are supplied)
        /// .	3 (means UK and RoIr account details are supplied)
        /// .	4 (means only IBAN and BIC account details are supplied)
        /// .	5 (means UK and IBAN account details are supplied)
        /// .	6 (means RoIr and IBAN account details are supplied)
        /// .	7 (means UK, RoIr and IBAN account details are supplied)
        /// .	8 (means only Debit or Credit Card details are supplied)
        /// .	9 (means UK account details and Debit or Credit Card details are supplied)
        /// .	10 (means RoIr account details and Debit or Credit Card details are supplied)
        /// .	11 (means UK, RoIr and Debit or Credit Card details are supplied)
        /// .	12 (means IBAN and BIC account details and Debit or Credit Card details are supplied)
        /// .	13 (means UK, IBAN and BIC account details and Debit or Credit Card details are supplied)
        /// .	14 (means RoIr, IBAN and BIC account details and Debit or Credit Card details are supplied)
        /// .	15 (means UK, RoIr, IBAN and BIC account details and Debit or Credit Card details are supplied)
        /// </summary>
        [DataMember]
        public int EftSystemId { get; set; }

        /// <summary>
        /// The sort code (if being supplied - see EFT System for details)
        /// </summary>
        [DataMember]
        public string SortCode { get; set; }

        /// <summary>
        /// The signee of the account and bank 
        /// </summary>
        [DataMember]
        public string Reference { get; set; }

        /// <summary>
        /// Debit or Credit Card Number - Stored in the SalesReceipts.ChequeNumber field 
        /// </summary>
        [DataMember]
        public string CardNumber { get; set; }

        /// <summary>
        /// The expiry date of the card - from SalesReceipts.ChequeDate
        /// </summary>
        [DataMember]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// The start date of the card - from salesReceiptsAdditionalDetails
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// the issue number of the card - Max 2 - from salesReceiptsAdditionalDetails
        /// </summary>
        [DataMember]
        public int? IssueNumber { get; set; }


        /// <summary>
        /// True if this is a new standing order - stored in memberDirectDebits - See MemberDirectDebit.NewInstruction
        /// </summary>
        [DataMember]
        public bool? NewInstruction { get; set; }

        /// <summary>
        /// AuddisActions.Required if new bank details that the associate does not have locally - See directdebit wrapper for details
        /// </summary>
        [DataMember]
        public AuddisActions? AuddisAction { get; set; }

        /// <summary>
        /// The Bank Code
        /// </summary>
        [DataMember]
        public string BankCode { get; set; }

        /// <summary>
        /// The overriding banking Site ID
        /// </summary>
        [DataMember]
        public string SiteId { get; set; }

        /// <summary>
        /// The BIC code held in memberBanking
        /// </summary>
        [DataMember]
        public string BIC { get; set; }

        /// <summary>
        /// The IBAN code held in memberBanking
        /// </summary>
        [DataMember]
        public string IBAN { get; set; }

        /// <summary>
        /// The signature date
        /// </summary>
        [DataMember]
        public DateTime? SignatureDate { get; set; }

        /// <summary>
        /// The EncryptedSortCode of the banking account  
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedSortCode { get; set; }

        /// <summary>
        /// The EncryptedAccountNumber of the bank account 
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedAccountNumber { get; set; }

        /// <summary>
        /// The EncryptedIBAN of the bank account 
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedIBAN { get; set; }

        /// <summary>
        /// The EncryptedBIC of the bank account 
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedBIC { get; set; }

        /// <summary>
        /// The EncryptedCardNumber of the account
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedCardNumber { get; set; }

        /// <summary>
        /// The EncrytedExipryDate of the cardnumber Mandatory 
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public string EncryptedExpiryDate { get; set; }
    }
}
