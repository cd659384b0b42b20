/*
 * Creates subscription records along with their sales invoices, invoice product lines,
 * instalments, discounts, correspondence notes and loyalty points, using the transaction helpers
 * on this data object. The main private InsertSubscription can raise up to three invoices: a main
 * one for the amount paid or the products, an upfront startup invoice, and a first direct debit
 * invoice. It collects their ids so that loyalty and raised-site updates run over each one before
 * commit. ChangeMembership cancels the previous subscription, adds the new one and records the
 * change, returning a failure response if any step fails. AddSubscriptionWithLinks and
 * AddSubscriptionToLink create primary and linked subscriptions from SystemConfiguration sequence
 * values, and RemoveLinkSubscription deletes a linked row through a stored procedure.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;
using gc = MeldaRen.Core;

#endregion

namespace MeldaRen.Core.Data
{
    public partial class Subscriptions : BaseDataObject, ISubscriptionData  
    {
        #region Subscription Methods

        /// <summary>
        /// Inserts subscription info and associated invoice.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="earliestEndDate">The subscription can't be cancelled without 
        /// charge until this date has passed. The initial value is passed by the
        /// client.
        /// </param>
        /// <param name="renewalStopDate">Any attempt to auto renew the subscription will be ignored
        /// if the current date is on or past this date. The initial value is passed by the
        /// client.
        /// </param>
        /// <param name="fixPrice">flag indicates whether you need to fix the price for the
        /// sub to ever change.
        /// </param>
        /// <param name="primaryPays">bool variable indicates whether the primary member pays the invoices.
        /// </param>
        /// <param name="subscriptionRef">A value of -1 asks for a new subscription reference to be generated, else
        /// the passed in value is used.
        /// </param>
        /// <param name="salesInvoiceId">A value of -1 asks for a new invoice ref to be generated, else
        /// the passed in value is used.</param>
        /// <returns>The sales invoice id</returns>
        private int InsertSubscription(SubscriptionParameters parameters, 
            DateTime? earliestEndDate,
            DateTime? renewalStopDate,
            PriceFix fixPrice, bool? primaryPays,
            int subscriptionRef, int salesInvoiceId, bool fixIsPerpetual,
            DateTime? fixedPriceUntil, string reason,string overridePaymentMethod,
            int locationInd = 3, int pcId = 11000, bool addSalesToBasket = false,
            MembershipConfigs memConfigs = null, int? payingMemberId = null,
            bool ddInvoicesHaveSameMemberId = false, string saleRaisedSiteId = null,
            Constants.Subscriptions.NewMembershipEmailSentStatus newMembershipEmailSent = Constants.Subscriptions.NewMembershipEmailSentStatus.Never,
            int bpmJobConfigId = 0, bool isChangeOfMembership = false)
        {
            // The details and site are read once and used everywhere below. SubscriptionDetails is
            // dereferenced without a null check, so it must be present.
            SubscriptionDetailsResult subDetails = parameters.SubscriptionDetails;
            string siteId = parameters.SiteId;

            // A PcId on the parameters overrides the pcId argument, whose default is 11000. The
            // chosen value goes to every invoice insert below.
            if (parameters.PcId.HasValue)
            {
                pcId = parameters.PcId.Value;
            }

            // Holds the id of each invoice created here, so that loyalty points and the raised
            // site can be applied to all of them after the inserts. The main invoice id is added
            // only when that invoice is actually inserted.
            List<int> invoiceIdsForLoyalty = new List<int>();
            // This one SaleInvoices instance is built from this data object, and every invoice and
            // product insert below goes through it.
            var salesInvoice = new SaleInvoices(this as BaseDataObject);

            //1. work out next available sales invoice id
            var newSalesInvoiceId = GetNextSalesInvoiceID(siteId, true);

            //2. get paying person and invoice person info
            int invoicePersonId = parameters.MemberId;
            int? paymentsPersonId = null;
            // When a paying member is given, invoices are raised against that payer and the
            // subscribing member is recorded as the payments person. Otherwise the subscriber is
            // the invoice person and no payments person is set.
            if (payingMemberId.HasValue)
            {
                invoicePersonId = payingMemberId.Value;
                paymentsPersonId = parameters.MemberId;
            }

            
            try
            {
                //All remaining db access is through functions which will use a shared connection and wrap
                //them in a transaction.
                var paymentMethodId = this.GetStandardPaymentMethodId(parameters, subDetails,overridePaymentMethod);
                // The joining-fee method is parameters.PaymentMethodIdToPay when that is not
                // empty, and the subscription's own method otherwise. It is used for the main and
                // startup invoices, while the subscription row takes paymentMethodId.
                var paymentMethodIdToPay = this.GetPaymentMethodIdForJoiningFee(parameters, subDetails);
                var dueDate = GetInvoiceDueDate(paymentMethodIdToPay, subDetails.SelectedDate,subDetails.NextDebitDate);
                // The transaction starts only after the payment-method and due-date lookups. From
                // here on, any exception rolls back everything inserted below.
                StartTransaction();
                //3. insert sales invoice (for pay level, fixed, and no renewals)
                if (parameters.AmountPaid > 0 || (subDetails.lstMrmSubProducts != null && subDetails.lstMrmSubProducts.Count > 0))
                {
                    #region (Pay earlier casual fees) 
                    // Products charged on the first direct debit are invoiced separately further
                    // down, so their total is taken out of the main invoice. Example: FinalPrice
                    // 120 with first-DD products of 20 gives a main invoice total of 100.
                    var upfrontfee = decimal.Zero;
                    if (subDetails.ChargedOnFirstDDProduct != null)
                    {
                        upfrontfee = subDetails.ChargedOnFirstDDProduct.Sum(a => a.AllocatedAmount);
                    }
                    var discounted = subDetails.FinalPrice - upfrontfee;

                    //need to work out amount that was discounted as we need to add this to the 
                    //sales Invoice Table
                    decimal discountedAmt = subDetails.lstMrmSubProducts != null
                        ? Math.Round(subDetails.lstMrmSubProducts.Sum(c => c.discountedAmount),2) : 0;

                    // The main invoice uses the caller's salesInvoiceId and subscriptionRef
                    // exactly as given. Its status is Paid when the total rounds to zero or less.
                    // A null primaryPays is sent as 0, the same as false.
                    salesInvoice.InsertSalesInvoice(subscriptionRef.ToString(), salesInvoiceId.ToString(), invoicePersonId,
                    dueDate, paymentMethodIdToPay, Math.Round(parameters.AmountPaid,2), Math.Round(discounted,2),
                    parameters.UserId, siteId, GetInvoiceStatus(discounted), (primaryPays.HasValue && primaryPays.Value)? (byte)1 : (byte)0,
                    discountedAmt, locationInd, pcId, addSalesToBasket, paymentsPersonId,String.Empty);

                    invoiceIdsForLoyalty.Add(salesInvoiceId);
                    #endregion
                }

                //4. insert sub
                if (fixPrice == PriceFix.Fixed)
                {
                    // The fixed-price insert also receives fixIsPerpetual, fixedPriceUntil and
                    // reason. Both branches pass 0 and 0 for the link fields, so the subscription
                    // is created unlinked.
                    InsertSubscriptionWithFixPrice(subDetails.autoRenew, subDetails.duration,
                        subDetails.durationType, parameters.MemberId, subDetails.SelectedDate,
                        subDetails.SelectedEndDate, paymentMethodId, siteId, subscriptionRef,
                        subDetails.SubId, 0, 0, earliestEndDate, parameters.OriginalPriceLevelId,
                        parameters.OriginalStatusId, parameters.TermsAcceptedDate, parameters.HealthStatementAcceptedDate,
                        subDetails.SubscriptionProducts, parameters.NextDebitDate, renewalStopDate, (primaryPays.HasValue && primaryPays.Value)? (byte)1 : (byte)0, 
                        fixIsPerpetual, fixedPriceUntil, reason, subDetails.InstalmentDueDay, memConfigs, newMembershipEmailSent);
                }
                else
                {
                    // This calls the overload that takes the individual subscription fields, not
                    // this method again. The signatures differ, so there is no recursion.
                    this.InsertSubscription(subDetails.autoRenew, subDetails.duration,
                    subDetails.durationType, parameters.MemberId, subDetails.SelectedDate,
                    subDetails.SelectedEndDate, paymentMethodId, siteId, subscriptionRef,
                    subDetails.SubId, 0, 0, earliestEndDate, parameters.OriginalPriceLevelId,
                    parameters.OriginalStatusId, parameters.TermsAcceptedDate, parameters.HealthStatementAcceptedDate,
                    subDetails.SubscriptionProducts, parameters.NextDebitDate, renewalStopDate, (primaryPays.HasValue && primaryPays.Value)? (byte)1 : (byte)0, 
                    subDetails.InstalmentDueDay, memConfigs, newMembershipEmailSent);
                }
                // Instalments are inserted only when subscription products exist, and they are
                // tied to the main invoice id.
                if (subDetails.lstMrmSubProducts != null && subDetails.lstMrmSubProducts.Count > 0)
                {
                    this.InsertSubInstalments(salesInvoiceId, subscriptionRef);
                }

                //5. insert sales invoice products
                int counter = 1;
                // Filled only on the change-of-membership path, mapping each product id to its
                // invoiced amount. Those amounts later replace AdjustedPrice on discount products.
                // A product id that appears twice makes Add throw, which rolls back the whole
                // insert.
                var prices = new Dictionary<string, decimal>();
                // On a change of membership, FinalPrice minus the one-off products is spread
                // across the recurring products in proportion to their allocated amounts. One-off
                // products keep their own amounts.
                if (isChangeOfMembership)
                {
                    // Sorting in ascending order puts the largest recurring product last, and that
                    // product receives the remainder left after rounding the earlier shares.
                    subDetails.lstMrmSubProducts = subDetails.lstMrmSubProducts.OrderBy(o => o.AllocatedAmount).ToList();
                    // Products with OneOffPaymentInd 0 are the recurring ones being reshared.
                    // numNonFix tells the loop which of them is last.
                    int numNonFix = subDetails.lstMrmSubProducts.Count(c => c.OneOffPaymentInd == 0);

                    decimal totNonFix = subDetails.lstMrmSubProducts
                        .Where(s => s.OneOffPaymentInd == 0).Sum(s => s.AllocatedAmount);
                    decimal totFix = subDetails.lstMrmSubProducts
                        .Where(s => s.OneOffPaymentInd == 1).Sum(s => s.AllocatedAmount);
                    // This starts as the part of FinalPrice not taken by one-off products. Each
                    // proportional share is subtracted from it as it is assigned.
                    decimal notYetAllocated = subDetails.FinalPrice - totFix;

                    int numIter = 1;
                    decimal amt = 0;

                    foreach (SubscriptionProductResult prod in subDetails.lstMrmSubProducts)
                    {
                        // A one-off product keeps its allocated amount and does not advance
                        // numIter, so it has no effect on which recurring product counts as last.
                        if (prod.OneOffPaymentInd == 1)
                        {
                            amt = prod.AllocatedAmount;
                        }
                        else
                        {
                            // A single recurring product takes the whole non-fixed part of the
                            // price.
                            if (numNonFix == 1)
                            {
                                amt = notYetAllocated;
                            }
                            else if (numIter < numNonFix)
                            {
                                // Each share is taken from the starting total, not from the
                                // current remainder. Example: FinalPrice 100, no fixed products, and
                                // non-fixed amounts of 10, 20 and 30 (total 60). The first line
                                // gets 10/60*100 = 16.67, leaving 83.33. The second gets
                                // 20/60*100 = 33.33, leaving 50.00. The last gets 50.00, so the
                                // lines sum to 100.00.
                                amt = Math.Round((prod.AllocatedAmount / totNonFix) * (subDetails.FinalPrice - totFix), 2);
                                notYetAllocated -= amt;
                            }
                            else
                            {
                                // The last recurring product takes what is left, so the recurring
                                // lines sum exactly to FinalPrice minus the one-off total despite
                                // rounding.
                                amt = notYetAllocated;
                            }

                            numIter++;
                        }

                        // Amount carries the reshared value, while both discount fields copy the
                        // product's own discount rounded to two places.
                        var request = new SalesInvoiceProductRequest()
                        {
                            SalesInvoiceId = salesInvoiceId,
                            Amount = Math.Round(amt,2),
                            Discount = Math.Round(prod.discountedAmount,2),
                            PriceLevelId = parameters.PriceLevelId,
                            ProductCounter = counter,
                            ProductId = prod.ProductID,
                            TimeBandId = prod.TimeBandID,
                            TaxCodeId = prod.TaxCodeID,
                            TaxRate = prod.Rate,
                            SubDiscount = Math.Round(prod.discountedAmount,2)
                        };
                        salesInvoice.InsertSalesInvProduct(request);
                        // The unrounded share is stored here. It equals the line amount because
                        // each share is already rounded to two places.
                        prices.Add(prod.ProductID, amt);
                        counter++;


                        //6. if fixed price, add to fixed price table
                        if (fixPrice == PriceFix.Fixed && prod.OneOffPaymentInd == 0)
                        {
                            // For recurring products on a fixed-price subscription, the
                            // fixed-price table records the product's Price rather than the
                            // reshared line amount.
                            this.AddFixedPriceSubscriptionProducts(prod.Price, prod.ProductID, subscriptionRef);
                        }
                    }
                }
                else
                {
                    // Outside a change of membership, each line uses the product's AllocatedAmount
                    // directly. A null product list produces no lines.
                    foreach (SubscriptionProductResult prod in subDetails.lstMrmSubProducts ?? new List<SubscriptionProductResult>())
                    {
                        var request = new SalesInvoiceProductRequest()
                        {
                            SalesInvoiceId = salesInvoiceId,
                            Amount = Math.Round(prod.AllocatedAmount,2),
                            Discount = Math.Round(prod.discountedAmount,2),
                            PriceLevelId = parameters.PriceLevelId,
                            ProductCounter = counter,
                            ProductId = prod.ProductID,
                            TimeBandId = prod.TimeBandID,
                            TaxCodeId = prod.TaxCodeID,
                            TaxRate = prod.Rate,
                            SubDiscount = Math.Round(prod.discountedAmount,2)
                        };
                        salesInvoice.InsertSalesInvProduct(request);
                        counter++;


                        //6. if fixed price, add to fixed price table
                        if (fixPrice == PriceFix.Fixed && prod.OneOffPaymentInd == 0)
                        {
                            this.AddFixedPriceSubscriptionProducts(prod.Price, prod.ProductID, subscriptionRef);
                        }
                    }
                }


                //STARTUP
                if (subDetails.UpFrontStartupProduct != null && subDetails.UpFrontStartupProduct.Count > 0)
                {
                    // The startup invoice total is the sum of the startup products' allocated
                    // amounts.
                    var amount = subDetails.UpFrontStartupProduct.Sum(c=>c.AllocatedAmount);

                    // This invoice uses the id reserved before the transaction. It is dated today,
                    // has zero paid, and its status depends on whether its total is above zero.
                    salesInvoice.InsertSalesInvoice(subscriptionRef.ToString(), newSalesInvoiceId, invoicePersonId,
                                   DateTime.Now.Date, paymentMethodIdToPay, Decimal.Zero, Math.Round(amount,2),
                                   parameters.UserId, siteId, GetInvoiceStatus(amount),(primaryPays.HasValue && primaryPays.Value)? (byte)1 : (byte)0, 
                                   decimal.Zero, locationInd, pcId, addSalesToBasket, paymentsPersonId, String.Empty);

                    //  insert each salesinvproduct for upfont salesinvoice
                    counter = 1;
                    foreach (SubscriptionProductResult prod in subDetails.UpFrontStartupProduct)
                    {
                        salesInvoice.InsertSalesInvProduct(Convert.ToInt32(newSalesInvoiceId),
                            Math.Round(prod.AllocatedAmount,2), Math.Round(prod.discountedAmount,2), parameters.PriceLevelId, counter, prod.ProductID,
                            prod.TimeBandID, prod.TaxCodeID, prod.Rate, Math.Round(prod.discountedAmount,2));
                        counter++;
                    }

                    // From here on, the method's return value is the startup invoice id rather
                    // than the caller's main invoice id.
                    salesInvoiceId = Convert.ToInt32(newSalesInvoiceId);
                    invoiceIdsForLoyalty.Add(salesInvoiceId);
                }

                // FIRST DIRECT DEBIT
                if (subDetails.ChargedOnFirstDDProduct != null && subDetails.ChargedOnFirstDDProduct.Count > 0)
                {
                    var amount = subDetails.ChargedOnFirstDDProduct.Sum(c=>c.AllocatedAmount);

                    // The first direct debit invoice takes a new id, obtained inside the
                    // transaction.
                    var newSalesInvoiceIdForDD = this.GetNextSalesInvoiceID(siteId, true);

                    var paymentsDD = paymentsPersonId;

                    // Unless the caller asks for DD invoices to keep the same member, a Direct
                    // Debit collection interface moves this invoice onto the subscribing member
                    // and clears the payments person.
                    if (!ddInvoicesHaveSameMemberId)
                    {
                        if (subDetails.collectionInterface == (int)Constants.Subscriptions.CollectionInterfaceInd.Direct_Debit)
                        {
                            invoicePersonId = parameters.MemberId;
                            paymentsDD = null;
                        }
                    }

                    // The invoice is due the day after SelectedEndDate and uses the subscription's
                    // own payment method. It is never added to the basket.
                    salesInvoice.InsertSalesInvoice(subscriptionRef.ToString(), newSalesInvoiceIdForDD, invoicePersonId,
                                                    subDetails.SelectedEndDate.AddDays(1),
                                                     subDetails.paymentMethodID, Decimal.Zero, Math.Round(amount,2),
                                                     parameters.UserId, siteId, 
                                                     GetInvoiceStatus(amount),(primaryPays.HasValue && primaryPays.Value)? (byte)1 : (byte)0, 
                                                     decimal.Zero, locationInd, pcId, false, paymentsDD,String.Empty);
                    invoiceIdsForLoyalty.Add(Convert.ToInt32(newSalesInvoiceIdForDD));

                    //  insert each salesinvproduct for first direct debit salesinvoice
                    counter = 1;
                    foreach (SubscriptionProductResult prod in subDetails.ChargedOnFirstDDProduct)
                    {
                        salesInvoice.InsertSalesInvProduct(Convert.ToInt32(newSalesInvoiceIdForDD),
                            Math.Round(prod.AllocatedAmount,2), Math.Round(prod.discountedAmount,2), parameters.PriceLevelId, counter,
                            prod.ProductID, prod.TimeBandID, prod.TaxCodeID, prod.Rate, Math.Round(prod.discountedAmount,2));
                        counter++;
                    }
                }

                // The reference is stored on the parameters before the correspondence notes are
                // added, since those calls receive the parameters object.
                parameters.SubscriptionRef = subscriptionRef;
                //[3.6.1.0] Add Correspondence acceptance
                this.AddCorrespondenceAcceptanceDates(parameters, siteId);

                //7. insert discounts
                if (subDetails.SubscriptionProducts != null && subDetails.SubscriptionProducts.Count > 0)
                {
                    // On a change of membership, products with AllocationTypeInd 0 take their
                    // invoiced line amount as AdjustedPrice. Products without a matching line keep
                    // their current value.
                    if (isChangeOfMembership)
                    {
                        decimal price = 0;

                        foreach (var a in
                            subDetails.SubscriptionProducts.Where(d => d.AllocationTypeInd == 0).ToList())
                        {
                            if (prices.TryGetValue(a.ProductId, out price))
                                a.AdjustedPrice = price;
                        }
                    }
                    
                    // Discount rows are keyed by the subscription reference passed in by the
                    // caller.
                    this.InsertDiscountProducts(subDetails.SubscriptionProducts, subscriptionRef.ToString());
                }//end if

                //Log the change/new subscription to Plus2.
                this.LogSubSaleToPlus2(subDetails, siteId, parameters.UserId, parameters.MemberId, parameters.PcId);

                // Loyalty and the raised-site update run before commit, so an exception in either
                // one also rolls back the subscription and invoices.
                CalculateLoyalty(parameters, siteId, invoiceIdsForLoyalty);

                UpdateRaisedSite(saleRaisedSiteId, invoiceIdsForLoyalty, salesInvoice);
                CommitSqlTransaction();
            }
            catch(Exception ex)
            {
                // The transaction is rolled back and the error logged, then the original exception
                // is rethrown to the caller unchanged.
                RollbackSqlTransaction();
                AppException.LogError("Exception in InsertSubscription(#1):", ex);
                throw;
            }

            // This is either the caller's salesInvoiceId or, when startup products exist, the
            // startup invoice id.
            return salesInvoiceId;
        }

        #region DB Transport helpers
        /// <summary>
        /// When a raised site id is supplied, each collected invoice is reloaded, its SiteID is
        /// overwritten and it is saved again. A null or empty id leaves every invoice unchanged.
        /// </summary>
        private void UpdateRaisedSite(string saleRaisedSiteId, List<int> invoiceIdsForLoyalty, SaleInvoices salesInvoice)
        {
            if (!string.IsNullOrEmpty(saleRaisedSiteId))
            {
                foreach (int invoiceID in invoiceIdsForLoyalty)
                {
                    var si = salesInvoice.GetSalesInvoiceByID(invoiceID);
                    si.SiteID = saleRaisedSiteId;
                    salesInvoice.UpdateSalesInvoice(si);
                }
            }
        }

        /// <summary>
        /// Points are calculated only when loyalty is enabled in the global configuration. They are
        /// awarded per invoice to the subscribing member, even when another member pays.
        /// </summary>
        private void CalculateLoyalty(SubscriptionParameters parameters, string siteId, List<int> invoiceIdsForLoyalty)
        {
            var glConfig = new SharedGlobalConfig();

            if (glConfig.IsLoyaltyEnabled())
            {
                //ok now calculate loyalty points for the invoices.
                LoyaltyPointHelper loyaltyPointHelper = new LoyaltyPointHelper(this);

                foreach (var invoiceId in invoiceIdsForLoyalty)
                {
                    loyaltyPointHelper.CalculateLoyaltyPoints(invoiceId, parameters.MemberId, siteId, true, false);
                }
            }
        }

        /// <summary>
        /// Each acceptance date that is present gets its own correspondence id from the
        /// NextCorrespondenceID sequence and a note labelled with its type. When neither date is
        /// set, nothing is written.
        /// </summary>
        private void AddCorrespondenceAcceptanceDates(SubscriptionParameters parameters, string siteId)
        {
            if (parameters.TermsAcceptedDate.HasValue)
            {
                var buis = new SystemConfiguration();
                int correspondenceId = Convert.ToInt32(buis.GetNextItemValue("NextCorrespondenceID", siteId, true));
                this.AddCorrespondanceNote(correspondenceId, "TermsAndConditions",
                parameters.TermsAcceptanceNote, parameters.TermsAcceptedDate.Value, parameters); 
            }

            if (parameters.HealthStatementAcceptedDate.HasValue)
            {
                var buis = new SystemConfiguration();
                int correspondenceId = Convert.ToInt32(buis.GetNextItemValue("NextCorrespondenceID", siteId, true));
                this.AddCorrespondanceNote(correspondenceId, "HealthStatement", 
                parameters.HealthStatementAcceptanceNote,
                parameters.HealthStatementAcceptedDate.Value,
                parameters);
            }
        }

        /// <summary>
        /// Rounds to two places before comparing. With the default banker's rounding, 0.005 becomes
        /// 0.00 and counts as Paid, while 0.006 becomes 0.01 and counts as Unpaid. Zero and
        /// negative amounts are Paid.
        /// </summary>
        public static int GetInvoiceStatus(decimal amount)
        {
            return Math.Round(amount, 2) <= 0
                ? Convert.ToInt32(SaleInvoice.StatusInd.Paid)
                : Convert.ToInt32(SaleInvoice.StatusInd.Unpaid);
        }

        /// <summary>
        /// An explicit payment method for the joining fee wins; otherwise the subscription's own
        /// method is used.
        /// </summary>
        private string GetPaymentMethodIdForJoiningFee(SubscriptionParameters
            parameters, SubscriptionDetailsResult subDetails)
        {
            if (string.IsNullOrEmpty(parameters.PaymentMethodIdToPay))
            {
                return subDetails.paymentMethodID;
            }

            return parameters.PaymentMethodIdToPay;
        }

        /// <summary>
        /// An override that is not empty replaces the subscription's own payment method.
        /// </summary>
        private string GetStandardPaymentMethodId(SubscriptionParameters
            parameters, SubscriptionDetailsResult subDetails,string overridePaymentMethodId)
        {
            if (!String.IsNullOrEmpty(overridePaymentMethodId))
            {
                return overridePaymentMethodId;
            }

            return subDetails.paymentMethodID;
        }

        #endregion

        /// <summary>
        /// Function to upgrade a subscription
        /// </summary>
        /// <param name="request">A <see cref="ChangeMembershipUpdateRequest"/> requested object. It should not be null. </param>
        /// <returns>Returns a <see cref="ChangeMembershipUpdateResponse"/> object so the caller knows if the change of membership was successful or not.</returns>
        public ChangeMembershipUpdateResponse ChangeMembership(ChangeMembershipUpdateRequest request)
        {
            // Failure paths report this value of 0. Only the success path reports the job config
            // id from the cancel response.
            var jobConfigId = 0;
            var response = new ChangeMembershipUpdateResponse();

            try
            {
                // Cancelling the old subscription, adding the new one and writing history are
                // meant to happen together. Each failure branch rolls back and closes the
                // connection before returning.
                this.StartTransaction();

                // first cancel the previous sub
                ChangeSubHelper helper = new ChangeSubHelper();
                // A Failure result from the cancel stops the process before any new subscription
                // is inserted.
                CancelSubResponse cancelSubResponse =
                    helper.CancelSub(request.PreviousSubscriptionToCancel, true);

                if (cancelSubResponse.Result.SuccessFailure == SuccessFailure.Failure)
                {
                    this.RollbackSqlTransaction();
                    this.CloseConnection();

                    response.BpmJobConfigId = jobConfigId;
                    response.Result.SuccessFailure = SuccessFailure.Failure;
                    response.Result.ErrorMessage = "Failed to cancel subscription";

                    return response;
                }

                // next insert the new subscription
                AddedSubsInvoiceDetail addedSub = AddSubscription(request.SubscriptionDetails, cancelSubResponse.BpmJobConfigId, true);

                // The new subscription counts as added only when both its reference and its
                // invoice id are positive.
                if (addedSub.SubscriptionRef <= 0 || !(addedSub.SalesInvoiceId > 0))
                {
                    this.RollbackSqlTransaction();
                    this.CloseConnection();

                    response.BpmJobConfigId = jobConfigId;
                    response.Result.SuccessFailure = SuccessFailure.Failure;
                    response.Result.ErrorMessage = "Failed to insert new subscription";

                    return response;
                }

                // next save the change to the membership change history table
                DateTime? downgradeDate = null;

                // Only a downgrade records a date, namely today. Other changes leave DowngradeDate
                // null.
                if (request.IsDowngrade)
                {
                    downgradeDate = DateTime.Today;
                }

                var histReq = new MembershipChangeHistoryRequest()
                {
                    MemberID = request.PreviousSubscriptionToCancel.MemberId,
                    SourceSubscriptionRef = request.PreviousSubscriptionToCancel.SubscriptionRef,
                    DestinationSubscriptionRef = addedSub.SubscriptionRef,
                    DowngradeDate = downgradeDate
                };

                var success = AddMembershipChangeHistory(histReq);

                if (!success)
                {
                    this.RollbackSqlTransaction();
                    this.CloseConnection();

                    response.BpmJobConfigId = jobConfigId;
                    response.Result.SuccessFailure = SuccessFailure.Failure;
                    response.Result.ErrorMessage = "Failed to insert membership change history record";

                    return response;
                }
                else
                {
                    // On success the connection is closed and the cancel response's job config id
                    // is returned with an empty error message.
                    this.CloseConnection();

                    response.BpmJobConfigId = cancelSubResponse.BpmJobConfigId;
                    response.Result.SuccessFailure = SuccessFailure.Success;
                    response.Result.ErrorMessage = string.Empty;

                    return response;
                }
            }
            catch (Exception exc)
            {
                // Exceptions are not rethrown here. The caller receives a failure response with a
                // generic message, and the details go only to the log.
                this.RollbackSqlTransaction();
                this.CloseConnection();

                AppException.LogError("Exception in ChangeMembership:", exc);

                response.BpmJobConfigId = 0;
                response.Result.SuccessFailure = SuccessFailure.Failure;
                response.Result.ErrorMessage = "An exception occured. Please contact the system administrator or try again.";

                return response;
            }
        }

        /// <summary>
        /// Adds a linked member to the subscription
        /// </summary>
        /// <param name="subDetails">the details of the sub</param>
        /// <param name="memberId">the member to add to the link</param>
        /// <param name="siteID">site id</param>
        /// <returns>new sub ref</returns>
        public int AddSubscriptionToLink(SubscriptionDetails subDetails, int memberId, string siteID)
        {
            SystemConfiguration systemConfig = new SystemConfiguration();
            // The new linked subscription gets its reference from the NextSubscriptionRef sequence
            // for the site.
            string subRef = systemConfig.GetNextItemValue("NextSubscriptionRef", siteID, true);
            
            //build up the configs object
            var memConfig = new MembershipConfigs();
            // A missing cancellation notice period is stored as -1 for both units and unit type.
            if (subDetails.CancellationNoticePeriod != null)
            {
                memConfig.CancellationUnits = subDetails.CancellationNoticePeriod.Duration;
                memConfig.CancellationUnitType = (int)subDetails.CancellationNoticePeriod.DurationType;
            }
            else
            {
                memConfig.CancellationUnits = -1;
                memConfig.CancellationUnitType = -1;
            }
            memConfig.ContractTermsType = subDetails.SubStartupType;
            memConfig.ContractTermsUnitType = subDetails.UnitType;
            memConfig.ContractTermUnits = subDetails.Units;
                
            // Inserts the member as Linked, with subDetails.SubscriptionRef as the link reference.
            // StartDate and EndDate are read with .Value, so a null date throws. No invoice is
            // created on this path.
            InsertSubscription(subDetails.AutoRenewInd ? 1 : 0, subDetails.Duration,
                (int)(subDetails.DurationTypeInd), memberId, subDetails.StartDate.Value, subDetails.EndDate.Value,
                subDetails.PayementMethodId, subDetails.SiteID, Convert.ToInt32(subRef), subDetails.SubTypeId,
                LinkMemberType.Linked, subDetails.SubscriptionRef, subDetails.EarliestEndDate, null, null, null, null, 
                null, subDetails.NextDebitDate, subDetails.RenewalStopDate, 0, subDetails.InstalmentDueDay, memConfig, Constants.Subscriptions.NewMembershipEmailSentStatus.Never);
            
            // Returns the new subscription reference, not an invoice id.
            return (Convert.ToInt32(subRef));
        }

        /// <summary>
        /// Adds the subscription and linked members' subscriptions.
        /// </summary>
        /// <param name="subDetails">The sub details.</param>
        /// <param name="amountPaid">The amount paid.</param>
        /// <param name="siteID">The site ID.</param>
        /// <param name="memberID">The member ID.</param>
        /// <param name="linkedMembers">The linked members.</param>
        /// <param name="PriceLevelID">The price level ID.</param>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        public int AddSubscriptionWithLinks(SubscriptionDetailsResult subDetails, decimal amountPaid,
            string siteID, int memberID, List<int> linkedMembers, string PriceLevelID, string userID)
        {
            SystemConfiguration systemConfig = new SystemConfiguration();
            // The subscription reference and invoice number are taken from their sequences before
            // the transaction starts.
            string subRef = systemConfig.GetNextItemValue("NextSubscriptionRef", siteID, true);
            var salesInvoice = new SaleInvoices(this as BaseDataObject);
            string salesInvoiceNumber = systemConfig.GetNextItemValue("NextSalesInvoiceID", siteID, true);

            // The status stays 0 unless the final price is zero or less, in which case it is Paid.
            int invoiceStatusId = 0;

            if (subDetails.FinalPrice <= 0)
                invoiceStatusId = (int)SaleInvoice.StatusInd.Paid;

            try
            {
                StartTransaction();

                salesInvoice.InsertSalesInvoice(subRef, salesInvoiceNumber, memberID,
                    subDetails.SelectedDate, subDetails.paymentMethodID, amountPaid,
                    subDetails.FinalPrice, userID, siteID, invoiceStatusId);

                int counter = 1;

                // Product lines are written with unrounded amounts, and lstMrmSubProducts is
                // iterated without a null check.
                foreach (SubscriptionProductResult prod in subDetails.lstMrmSubProducts)
                {
                    salesInvoice.InsertSalesInvProduct(Convert.ToInt32(salesInvoiceNumber),
                        prod.AllocatedAmount, prod.discountedAmount, PriceLevelID, counter, prod.ProductID,
                        prod.TimeBandID, prod.TaxCodeID, prod.Rate);

                    counter++;
                }

                // The primary subscription is created unlinked, with 0 and 0 for the link fields.
                InsertSubscription(subDetails.autoRenew, subDetails.duration,
                    subDetails.durationType, memberID, subDetails.SelectedDate, subDetails.SelectedEndDate,
                    subDetails.paymentMethodID, siteID, Convert.ToInt32(subRef), subDetails.SubId, 0, 0);

                // Instalments are always inserted here, tied to the new invoice and subscription
                // reference.
                this.InsertSubInstalments(Convert.ToInt32(salesInvoiceNumber), Convert.ToInt32(subRef));

                //add the linked members subscriptions
                foreach (int id in linkedMembers)
                {
                    // Each linked member gets its own reference from the sequence and is linked to
                    // the primary subscription's reference.
                    string linkedSubRef = systemConfig.GetNextItemValue("NextSubscriptionRef", siteID, true);

                    InsertSubscription(subDetails.autoRenew, subDetails.duration, subDetails.durationType, id,
                        subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.paymentMethodID,
                        siteID, Convert.ToInt32(linkedSubRef), subDetails.SubId, LinkMemberType.Linked, Convert.ToInt32(subRef));
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a return value of -1 instead of being
                // thrown, so callers must check for it.
                RollbackSqlTransaction();
                CloseConnection();

                AppException.LogError("Exception in InsertSubscription{#2):", ex);

                salesInvoiceNumber = "-1";

                return Convert.ToInt32(salesInvoiceNumber);
            }

            // Commit and close happen after the try block, and the sale is logged only after that.
            CommitSqlTransaction();
            CloseConnection();

            //Log the change/new subscription to Plus2.
            this.LogSubSaleToPlus2(subDetails, siteID, userID, memberID, null);

            return Convert.ToInt32(salesInvoiceNumber);
        }


        /// <summary>
        /// Removes the LinkSubscriptions given the object to represent the linked subscription record.
        /// Calls the Storedprocedure 'GCUSP_RemoveLinkSubscription' and deletes any row in the Subscription table which
        /// has the same Memberid and LinkReference.
        /// </summary>
        /// <param name="sub">SubscriptionDetails object with MemberId and LinkReference populated to identify the record to delete.</param>
        /// <returns>Returns success or failure bool.</returns>
        public bool RemoveLinkSubscription(SubscriptionDetails sub)
        {
            // Parameters are reset before and after the call, so values left over from other calls
            // on this object are not sent to the procedure.
            ResetParameters();

            this.SetInputParameter("@MemberId", SqlDbType.Int, sub.MemberId);
            this.SetInputParameter("@LinkReference", SqlDbType.Int, sub.LinkReference);

            int rows = 0;
            ReturnValue returnValue = this.ExecuteStoredProc("GCUSP_RemoveLinkSubscription", ref rows);
            ResetParameters();

            // Returns true when at least one row was affected, and false when no matching link row
            // existed.
            return (rows >= 1);
        }

        #endregion
    }
}
