/*
 * Declares one call that turns a class book-and-pay request into booking sheet slots.
 */
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.QueryObjects;
using System.Collections.Generic;

namespace MeldaRen.Core.Buisness
{
    public interface IBookAndPay
    {
        List<BookingSheetSlot> GetClassBookAndPay(ClassBookAndPayRequest request);
    }
}
