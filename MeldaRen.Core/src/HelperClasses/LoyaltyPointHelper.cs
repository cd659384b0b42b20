using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Works out, awards and takes back the loyalty points of a sales invoice. Built with another
    /// data object, it runs on that object's connection and transaction.
    /// </summary>
    public class LoyaltyPointHelper : BaseDataObject
    {
        public LoyaltyPointHelper()
        {
        }

        public LoyaltyPointHelper(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
        }

        /// <summary>
        /// Returns the points the invoice's products earn: the sum over the lines that award
        /// loyalty points. updateSalesInvoice stores the total on the invoice and updateMember adds
        /// it to the member's balance; both are done by GCUSP_GetSaleInvoiceProductsWithLoyalty.
        /// siteId is the site the sale is made at; the points do not depend on it.
        /// </summary>
        public int CalculateLoyaltyPoints(int salesInvoiceId, int memberId, string siteId, bool updateSalesInvoice, bool updateMember)
        {
            var products = new SaleInvoices(this).GetInvoiceProductsWithLoyalty(salesInvoiceId, memberId, updateSalesInvoice, updateMember);
            return products.Where(p => p.AwardLoyaltyPoints).Sum(p => p.LoyaltyPoints);
        }

        /// <summary>
        /// Takes the invoice's points (or loyaltyPointsToRemove, when given) off the member's
        /// balance and returns the number taken; null when there is nothing to take (no invoice or
        /// no positive points). memberPointsBalance gets the balance left, as
        /// GCUSP_UpdateMemberLoyaltyPoints returns it, or 0 when nothing was taken.
        /// </summary>
        public int? RemoveMemberLoyaltyPoints(int salesInvoiceId, int memberId, string siteId, out int memberPointsBalance, int? loyaltyPointsToRemove = null)
        {
            memberPointsBalance = 0;

            int? points = loyaltyPointsToRemove;
            if (!points.HasValue)
            {
                var invoice = new SaleInvoices(this).GetSalesInvoiceByID(salesInvoiceId);
                if (invoice != null)
                    points = invoice.LoyaltyPoints;
            }

            if (!points.HasValue || points.Value <= 0)
                return null;

            memberPointsBalance = new Members(this).UpdateLoyaltyPoints(memberId, -points.Value);
            return points;
        }
    }
}
