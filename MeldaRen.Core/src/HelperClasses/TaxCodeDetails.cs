/*
 * Serializable tax code record holding an id, a description and a decimal rate, each exposed as a
 * read-write property over a private field.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContractAttribute()]
    public class TaxCodeDetails
    {
        private string _taxCodeId;
        private decimal _rate;
        private string _description;

        /// <summary>
        /// The only constructor needs all three values; DataContractSerializer can still
        /// deserialize the type because it does not call constructors.
        /// </summary>
        public TaxCodeDetails(string taxCodeId, string description, decimal rate)
        {
            _taxCodeId = taxCodeId;
            _description = description;
            _rate = rate;
        }

        [DataMemberAttribute()]
        public string TaxCodeId
        {
            get { return _taxCodeId; }
            set { _taxCodeId = value; }
        }

        [DataMemberAttribute()]
        public decimal Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        [DataMemberAttribute()]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
