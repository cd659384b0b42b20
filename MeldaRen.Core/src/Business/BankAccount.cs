/*
 * Plain data holder for a bank account's name, masked number, masked sort code and payment
 * reference.
 */
namespace MeldaRen.Core.Business
{
    public class BankAccount
    {
       
        public string AccountName { get; set; }
       
        public string MaskedAccountNumber { get; set; }
        
        public string MaskedSortCode { get; set; }
       
        public string Reference { get; set; }
    }
}
