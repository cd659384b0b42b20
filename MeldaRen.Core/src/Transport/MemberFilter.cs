/*
 * Holds member search criteria: login, names, date of birth, home and work postal codes and
 * emails, and salutation. It is marked both Serializable and DataContract, so binary serialization
 * works on the private fields and the data contract serializer on the DataMember properties.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Member search criteria
    /// </summary>
    [System.Serializable()]
    [DataContract]
    public class MemberFilter
    {
        /// <summary>
        /// Each private field backs exactly one property below; FirstName reads and writes
        /// _firstNames.
        /// </summary>
        private string _firstNames;
        private string _lastName;
        private System.DateTime _dOB;
        private string _loginID;
        private string _homePostalCode;
        private string _workPostalCode;
        private string _homeEmail;
        private string _workEmail;
        private string _salutation;

        [DataMember]
        public string LoginID
        {
            get { return _loginID; }
            set { _loginID = value; }
        }

        [DataMember]
        public string FirstName
        {
            get { return _firstNames; }
            set { _firstNames = value; }
        }

        [DataMember]
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        /// <summary>
        /// DOB is a non-nullable DateTime, so a filter built without a date of birth carries
        /// DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public System.DateTime DOB
        {
            get { return _dOB; }
            set { _dOB = value; }
        }


        [DataMember]
        public string HomePostalCode
        {
            get { return _homePostalCode; }
            set { _homePostalCode = value; }
        }

        [DataMember]
        public string WorkPostalCode
        {
            get { return _workPostalCode; }
            set { _workPostalCode = value; }
        }

        [DataMember]
        public string HomeEmail
        {
            get { return _homeEmail; }
            set { _homeEmail = value; }
        }

        [DataMember]
        public string WorkEmail
        {
            get { return _workEmail; }
            set { _workEmail = value; }
        }

        [DataMember]
        public string Salutation
        {
            get { return _salutation; }
            set { _salutation = value; }
        }
    }
}
