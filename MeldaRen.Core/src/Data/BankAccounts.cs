/*
 * Reads two values from the database chosen by a prefix: whether any bank account row holds
 * encrypted data, and the key container name configured under the encryption wizard settings. Both
 * methods reset parameters and then run one inline SQL scalar query.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport;

#endregion

namespace MeldaRen.Core.Data
{
    public class BankAccounts : BaseDataObject
    {
        #region "Constructors"
        public BankAccounts(DatabasePrefix prefix)
            : base(prefix)
        {
        }
        #endregion


        #region "ImportEncrypt"
        /// <summary>
        /// The query returns the text 'True' or 'False', which Convert.ToBoolean parses. The result
        /// is true when any row has a non-empty encrypted bank account, card number or IBAN, with a
        /// null counted as empty.
        /// </summary>
        public bool IsDataEncrypted()
        {
            ResetParameters();
            return Convert.ToBoolean(this.ExecuteScalar(@"
                                                SELECT CASE WHEN EXISTS(SELECT MemberId FROM [dbo].BankAccounts
                                                                        WHERE ISNULL(EncryptedBankAccount, '')!= ''
                                                                        OR ISNULL(EncryptedCreditCardNumber, '')!= ''
                                                                        OR ISNULL(EncryptedIBAN, '')!= '')
		                                                   THEN 'True'
                                                           ELSE 'False'
                                                       END
                                                       ", CommandType.Text));
        }

        /// <summary>
        /// Returns the KeyContainerNameInUse value for the EncryptionWizardSettings area. Rows
        /// where that value is null or empty are excluded by the query.
        /// </summary>
        public string GetEncryptionKey()
        {
            ResetParameters();
            return this.ExecuteScalar(@"
                            SELECT ACP.PropertyValue FROM [dbo].AppConfiguration AC
                            INNER JOIN [dbo].AppConfigurationProperties ACP
                            ON ACP.AreaID = AC.AreaID
                            WHERE AC.Name='EncryptionWizardSettings'
                            AND ACP.PropertyKey='KeyContainerNameInUse'
                            AND ACP.PropertyValue IS NOT NULL
                            AND ACP.PropertyValue !=''
                           ", CommandType.Text).ToString();
        }
        #endregion
    }

}
