/*
 * Holds a product's catalogue data as settable properties: identity and barcode, department,
 * calendar, receipt and ticket options, gender and resource restrictions, stock flag, web and
 * kiosk text, and a DataState. It has no logic.
 */
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    public class ProductDetails
    {
        public bool AuxReceiptInd { get; set; }
        public string Barcode { get; set; }
        public string CalendarId { get; set; }
        public int DensiitySlotSize { get; set; }
        public int DensityUsedColour { get; set; }
        public string DepartmentId { get; set; }
        /// <summary>
        /// DepartmentDesc sits beside DepartmentId, and nothing here keeps it matching the
        /// department that the id names.
        /// </summary>
        public string DepartmentDesc { get; set; }
        public string Description { get; set; }
        public string ID { get; set; }
        public int MicrosMapping { get; set; }
        public bool ReceiptInd { get; set; }
        public string ReceiptInfo { get; set; }
        public string Reference { get; set; }
        public ResourceInd ResourceInd { get; set; }
        public RestrictGender RestrictGender { get; set; }
        /// <summary>
        /// SimultaneousUseInd, TypeInd and Usage are plain ints, so no enum limits their values
        /// here, unlike ResourceInd, RestrictGender and StockItemInd.
        /// </summary>
        public int SimultaneousUseInd { get; set; }
        public string SiteGroupId { get; set; }
        public string Ticket { get; set; }
        public int TypeInd { get; set; }
        public int Usage { get; set; }
        public string VIPCode { get; set; }
        public StockItemInd StockItemInd { get; set; }
        public string HandlerUserId { get; set; }
        public bool DuplicateReciptInd { get; set; }
        public string KioskComments { get; set; }
        public string SecondLanguageDescription { get; set; }
        public string WebComments { get; set; }
        public string Wristband { get; set; }
        public string CostCenterID { get; set; }
        public DataState DataState { get; set; }
    }
}
