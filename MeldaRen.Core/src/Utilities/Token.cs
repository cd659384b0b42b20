using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// This encapsulates a token object used by the members portal signon page
    /// </summary>
    public class Token
    {
        public TokenResultStatus Status { get; set; }
        public String Value { get; set; }
        public const String TokenDateTimeFormat = "dd/MM/yyyy HH:mm"; //This is the formatted string used
        /// <summary>
        /// Token data - non serialised
        /// </summary>
        [XmlIgnore]
        public DateTime TokenDateTime { get; set; }        
        [XmlIgnore]
        public int ValidityMins { get; set; }        
        [XmlIgnore]
        public int MemberID { get; set; }        
        [XmlIgnore]
        public string MemberLastName { get; set; }

        /// <summary>
        /// Initiialise a new instance for creatiion of a new Token or reading a input token string to Parse
        /// </summary>
        public Token()
        {
            Status = TokenResultStatus.Empty;
            Value = String.Empty;
        }

        /// <summary>
        /// This constructs a Token string with all the required values for validation at the server
        /// Encrypt it
        /// Represent in ASCII and then convert to Base64 so that the string is available for sending across the web
        /// </summary>
        /// <param name="dateAndTime"></param>
        /// <param name="validityMins"></param>
        /// <param name="memberID"></param>
        /// <param name="memberLastName"></param>
        /// <returns></returns>
        public Boolean Create(String dateAndTime, String validityMins, String memberID, String memberLastName)
        {
            Value = String.Format("{0}^{1}^{2}^{3}", dateAndTime, validityMins, memberID, memberLastName);
            Status = TokenResultStatus.PlainText;
            Crypting c = Crypting.EncryptMe(Value);
            if (c.Success)
            {
                Status = TokenResultStatus.Encrypted;
                this.Value = c.CryptResultData;
                Byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Value);
                this.Value = Convert.ToBase64String(bytes);
            }
            else
            {
                Status = TokenResultStatus.Error;
                this.Value = String.Empty;
            }
            return true;
        }

        /// <summary>
        /// Take a input token string that should have beem retreived from the Request
        /// Convert from Base64 to ASCII to encypted string
        /// Decypt it 
        /// Split the decypted string to get the individual values
        /// </summary>
        /// <returns></returns>
        public Boolean Parse()
        {
            //Decode blah blah from base64 & decrypt
            try
            {
                Byte[] bytes = Convert.FromBase64String(Value);
                Value = System.Text.Encoding.ASCII.GetString(bytes);
                Crypting c = Crypting.DecryptMe(Value);
                if (c.Success)
                {
                    Status = TokenResultStatus.PlainText;
                    this.Value = c.CryptResultData;
                }
                else
                {
                    Status = TokenResultStatus.Error;
                    this.Value = String.Empty;
                    return false;
                }
            }
            catch
            {
                Status = TokenResultStatus.Error;
                this.Value = String.Empty;
                return false;
            }

            try
            {
                String[] tokenAttributeCollection = Value.Split('^');
                if (tokenAttributeCollection.Length == 0) { return false; }
                TokenDateTime = System.DateTime.ParseExact(tokenAttributeCollection[0], TokenDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                ValidityMins = System.Convert.ToInt32(tokenAttributeCollection[1]);
                MemberID = System.Convert.ToInt32(tokenAttributeCollection[2]);
                MemberLastName = System.Convert.ToString(tokenAttributeCollection[3]);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in Token.Parse", ex);
                
                return false;
            }
            return true;
        }

        //Find the errors in the input token 
        public enum TokenResultStatus : int { Error = -1, Empty = 0 ,PlainText = 1, Encrypted = 2, Failure = -2, Expired = -3}


    }
}
