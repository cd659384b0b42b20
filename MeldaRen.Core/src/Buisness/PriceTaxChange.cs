using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Buisness
{
    public class PriceTaxChange
    {
        public PendingChangesList UpdateTaxChangeInfo(string oldTaxId, string newTaxId, DateTime? activationDate, bool overWrite)
        {
            return new ProductPrices().UpdateTaxChangeInfo(oldTaxId, newTaxId, activationDate, overWrite);
        }

        public PendingChangesList UpdatePriceChangeInfo(decimal? priceChangeAmount, decimal? priceChangePercentage, decimal? roundTo, DateTime? activationDate, bool overWrite)
        {
            return new ProductPrices().UpdatePriceChangeInfo(priceChangeAmount, priceChangePercentage, roundTo, activationDate, overWrite);
        }

        /// <summary>
        /// Updates the tax and price change info.
        /// </summary>
        /// <param name="oldTaxId">The old tax identifier.</param>
        /// <param name="newTaxId">The new tax identifier.</param>
        /// <param name="activationDate">The activation date.</param>
        /// <param name="overWrite">if set to <c>true</c> [over write].</param>
        /// <param name="priceChangeAmount">The price change amount.</param>
        /// <param name="priceChangePercentage">The price change percentage.</param>
        /// <param name="roundTo">The round to.</param>
        /// <param name="applyPriceChangeToTax">if set to <c>true</c> then new price will be tax inclusive. Will need to subtact the price change amount to apply it to tax free price</param>
        /// <returns>The pricing changes list.</returns>
        public PendingChangesList UpdateTaxAndPriceChangeInfo(string oldTaxId, string newTaxId, DateTime? activationDate, bool overWrite, decimal? priceChangeAmount, decimal? priceChangePercentage, decimal? roundTo, bool applyPriceChangeToTax)
        {
            ProductPrices productPrices = new ProductPrices();
            PendingChangesList pendingChangesList = productPrices.UpdateTaxAndPriceChangeInfo(oldTaxId, newTaxId, activationDate, priceChangeAmount, priceChangePercentage, roundTo, overWrite, applyPriceChangeToTax);

            return pendingChangesList;
        }

        public List<TaxCodeDetails> GetTaxCodes()
        {
            return new TaxCode().GetAllTaxCodes();
        }

        public List<ScheduledChange> GetScheduledChange(bool taxChange, bool priceChange)
        {
            return new TaxCode().GetScheduledChange(taxChange, priceChange);
        }

        public int ApplyTaxPriceChangesToSales(string oldTaxId, string newTaxId, bool? applyTCToNotDD, bool? applyTCToDD, bool? applyTCToDueDD, bool? applyPCToHostedRes, DateTime priceChangeDate)
        {
            return new Data.SaleInvoices().UpdateSalesTaxPriceInfo(priceChangeDate, applyTCToNotDD, applyTCToDD, applyTCToDueDD, applyPCToHostedRes, oldTaxId, newTaxId);
        }

        public int ApplyTaxChangeToSales(string oldTaxId, string newTaxId, bool applyTCToNotDD, bool applyTCToDD, bool applyTCToDueDD, DateTime priceChangeDate)
        {
            return new Data.SaleInvoices().UpdateSalesTaxPriceInfo(priceChangeDate, applyTCToNotDD, applyTCToDD, applyTCToDueDD, null, oldTaxId, newTaxId);
        }

        public int ApplyPriceChangeToSales(DateTime priceChangeDate, bool applyPCToHostedRes)
        {
            return new Data.SaleInvoices().UpdateSalesTaxPriceInfo(priceChangeDate, null, null, null, applyPCToHostedRes, null, null);
        }
    }
}
