/*
 * Holds a receipt layout's text, bitmap, description and display settings as settable properties,
 * with no behaviour of its own.
 */
namespace MeldaRen.Core.Buisness
{
    public class ReceiptLayout
    {
        public string Id { get; set; }
        public string BitMap { get; set; }
        public string Description { get; set; }
        public string FooterText { get; set; }
        public string HeaderText { get; set; }
        public short HideTaxTotalsInd { get; set; }
        public int MemberUserFieldA { get; set; }
        public int MemberUserFieldB { get; set; }
        /// <summary>
        /// UserDetail starts null until a caller assigns it.
        /// </summary>
        public ReceiptLayoutUserDetails UserDetail { get; set; }
    }
}
