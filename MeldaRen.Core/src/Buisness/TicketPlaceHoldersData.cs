/*
 * Bundles general, member, product and booking information into one object, alongside a plain
 * product record; both types only carry settable properties.
 */
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Buisness
{
    public class TicketPlaceHoldersData
    {
        public GeneralInfo GeneralInfo { get; set; }
        public MemberDetails MemberInfo { get; set; }
        public ProductTicketInfo ProductInfo { get; set; }
        public BookingTicketInfo BookingInfo { get; set; }
    }

    public class ProductTicketInfo
    {
        public string ProductId { get; set; }
        public string ProductDesc { get; set; }
        public string BarcodeText { get; set; }
        public string ProductReferenceBarcode { get; set; }
        public string ProductReference { get; set; }
        /// <summary>
        /// Starts null and sits beside the single ProductReference string, so callers must create
        /// the list before adding to it.
        /// </summary>
        public List<string> ProductReferences { get; set; }
        public int ProductTypeInd { get; set; }
    }
}
