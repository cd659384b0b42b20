/*
 * Returns the outcome of a course transfer: new booking info, cancellation reference, original
 * booking ref, and new sale and credit note invoice ids.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CourseTransferResult
    {        
        public BookingInfo BookingInfo { get; set; }
        public int CancellationRefNo { get; set; }
        public List<int> NewSaleInvoices { get; set; }
        public int FromBookingRef { get; set; }
        public List<int> CreditNoteInvoices { get; set; }
    }
}
