using System.Collections.Generic;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Contract for member discount lookup at the till.
    /// </summary>
    public interface IPosDiscountsData
    {
        /// <summary>
        /// This method returns all product list applicable for member discount
        /// </summary>
        List<DiscountDetail> GetMemberDiscounts(int memberId);
    }
}
