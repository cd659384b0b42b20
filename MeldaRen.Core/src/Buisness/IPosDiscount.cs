/*
 * Declares a base data object contract that returns the list of discount details held for one
 * member identifier.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    public interface IPosDiscount : MeldaRen.Core.Data.BaseObjects.IBaseDataObject
    {
        List<MeldaRen.Core.Transport.DiscountDetail> GetMemberDiscounts(int memberId);
    }
}
