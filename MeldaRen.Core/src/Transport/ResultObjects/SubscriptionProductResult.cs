/*
 * Holds one product line of a subscription result: identifiers, day prices for normal and leap
 * years, tax, allocation and discount amounts, descriptions and comments, prorated term prices and
 * price-change details. Because it is a struct, plain assignment already copies every member. Copy
 * instead builds a fresh value from a chosen set of members.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public struct SubscriptionProductResult
    {
        public string ProductID { get; set; }
        public decimal DayPriceNormalYear { get; set; }
        public decimal DayPriceLeapYear { get; set; }
        public int OneOffPaymentInd { get; set; }
        public string TimeBandID { get; set; }
        public int RecordTypeInd { get; set; }
        public int LoyaltyPoints { get; set; }
        public string Reference { get; set; }
        public string TaxCodeID { get; set; }
        public decimal Rate { get; set; }
        public decimal AllocatedAmount { get; set; }
        public decimal discountedAmount { get; set; }
        public bool PurchaseAllowed { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        public string WebComments { get; set; }
        public string KioskComments { get; set; }
        public decimal ProRataCurrentTermPrice { get; set; }
        public decimal ProRataNextTermPrice { get; set; }
        public bool IncludesPriceChanges { get; set; }
        public bool VariablePriceInd { get; set; }
        public bool PriceOverridden { get; set; }
        public decimal Price { get; set; }
        public decimal PriceChange { get; set; }
        public DateTime? PriceChangeDate { get; set; }

        /// <summary>
        /// Builds the copy with an object initializer, so only the members named there are carried
        /// over and any other member starts at its default of 0, false or null. Strings are
        /// immutable and DateTime? is a value type, so the result shares no mutable state with the
        /// source.
        /// </summary>
        public SubscriptionProductResult Copy ()
        {
            return new SubscriptionProductResult
            { AllocatedAmount = AllocatedAmount,
              DayPriceLeapYear = DayPriceLeapYear,
              DayPriceNormalYear = DayPriceNormalYear,
              discountedAmount = discountedAmount,
              LoyaltyPoints = LoyaltyPoints,
              OneOffPaymentInd = OneOffPaymentInd,
              Price = Price,
              ProductID = ProductID,
              PurchaseAllowed = PurchaseAllowed,
              Rate = Rate,
              RecordTypeInd = RecordTypeInd,
              Reference = Reference,
              TaxCodeID = TaxCodeID,
              TimeBandID = TimeBandID,
              Description = Description,
              SecondLanguageDescription = SecondLanguageDescription,
              WebComments = WebComments,
              KioskComments = KioskComments,
              PriceChange = PriceChange,
              PriceChangeDate = PriceChangeDate,
              VariablePriceInd = VariablePriceInd
            };
        }
    }
}
