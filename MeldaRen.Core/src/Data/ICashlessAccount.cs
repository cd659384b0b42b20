/*
 * Declares reading a member's account balance, which can come back null, and creating a cashless
 * account for a member.
 */
namespace MeldaRen.Core.Data
{    
    public interface ICashlessAccount
    {        
        decimal? GetAccountBalance(int memberId);
        void CreateCashlessAccount(int memberId, int linkedToMember, decimal creditLimit, decimal minimumBalance, string paymentMethodId);        
    }
}
