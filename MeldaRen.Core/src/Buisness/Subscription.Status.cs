/*
 * Prices a subscription renewal, copies stored subscription fields in and out, totals paid and
 * owing amounts from invoices, and derives status flags. The two renewal methods take the product
 * list from the caller's details or, failing that, from the data layer, drop one-off items,
 * reprice each product through ProductClient and SetSubscriptionProductDetailsOnOverride, then
 * total prices and compute an end date with getEndDate. The amount and status methods first choose
 * an invoice set, link invoices when the subscription is linked and has a link reference, else the
 * subscription's own. They then read that set and write results into the class's private fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness {
	public partial class Subscription : BaseBusinessObject, ISubscriptions {		
		/// <summary>
		/// Builds renewal pricing without discounts; each product's allocated amount is simply its
		/// repriced Price, so FinalPrice is the sum of those prices.
		/// </summary>
		public SubscriptionDetailsResult GetRenewalSubscriptionDetails(SubscriptionDetailsParameters subDetailsParams) {
			SubscriptionDetailsResult subScriptionDetails;
			decimal finalPrice = 0.00M;
			decimal finalOneOffFee = 0.00M;

			// A null parameter object yields the default value of the result type, with no lookups
			// at all.
			if (subDetailsParams == null) { return default(SubscriptionDetailsResult); }
			var subTypeDetails = subDetailsParams.SubDetails;
			// Caller-supplied renewal products are used only when present and non-empty; otherwise
			// the subscription type's details come from the data layer by SubTypeId.
			if (subTypeDetails == null || subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts == null || subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts.Count == 0) {
				var cf = new MeldaRen.Core.Data.Subscriptions();
				subScriptionDetails = cf.GetSubScriptionDetailsWithPLandStatus(subDetailsParams.SubTypeId, true, false);
				// With no product list from the data layer, the result is returned as loaded,
				// without prices, totals or end date.
				if (subScriptionDetails.lstMrmSubProducts == null) {
					return subScriptionDetails;
				}
			} else {
				// Rebuilds only the fields the pricing loop and getEndDate need from the caller's
				// details; durationType is stored as an int and cast back to DurationType later.
				subScriptionDetails = new SubscriptionDetailsResult();
				subScriptionDetails.lstMrmSubProducts = subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts;
				subScriptionDetails.duration = subTypeDetails.Duration;
				subScriptionDetails.durationType = Convert.ToInt32(subTypeDetails.DurationTypeInd);
				subScriptionDetails.subStartDay = subTypeDetails.SubscriptionRenewalInformation.subStartDay;
				subScriptionDetails.SubStartMonth = subTypeDetails.SubscriptionRenewalInformation.SubStartMonth;
				subScriptionDetails.cutOffDay = subTypeDetails.SubscriptionRenewalInformation.cutOffDay;
				subScriptionDetails.CutOffMonth = subTypeDetails.SubscriptionRenewalInformation.CutOffMonth;
			}

			// One-off products are removed before pricing, so only recurring products are repriced
			// and totalled.
			subScriptionDetails.lstMrmSubProducts.RemoveAll(p => p.OneOffPaymentInd == Constants.Validation.YesInt);
			
			for (int i = 0; i < subScriptionDetails.lstMrmSubProducts.Count; i++) {
				var subProduct = subScriptionDetails.lstMrmSubProducts[i];

				// ProductClient is created on first use and kept for later products and later
				// calls.
				ProductClient = ProductClient ?? new Product();
				var prodDetails = ProductClient.GetProductDetailsOnOverride(subScriptionDetails.lstMrmSubProducts[i].ProductID, Constants.Validation.YesInt, subDetailsParams.PriceLevelId, DateTime.Now, subDetailsParams.MemberId, false, true, Guid.Empty, subDetailsParams.SiteId);
				// subProduct is passed by ref to the override step and then written back by index,
				// so the list ends up holding the updated entry.
				subProduct = subScriptionDetails.lstMrmSubProducts[i];
				SetSubscriptionProductDetailsOnOverride(ref subProduct, prodDetails, subDetailsParams.StartDate);

				// Only entries still marked one-off after the override step add to OneOffFee;
				// their price also goes into FinalPrice through AllocatedAmount.
				if (subProduct.OneOffPaymentInd == Constants.Validation.YesInt) {
					finalOneOffFee = finalOneOffFee + subProduct.Price;
				}

				subProduct.AllocatedAmount = subProduct.Price;
				subScriptionDetails.lstMrmSubProducts[i] = subProduct;

				// Example: products repriced at 20.00 and 15.00 give FinalPrice 35.00.
				finalPrice += subProduct.AllocatedAmount;
			}

			subScriptionDetails.OneOffFee = finalOneOffFee;
			subScriptionDetails.FinalPrice = finalPrice;
			subScriptionDetails.SelectedDate = subDetailsParams.StartDate;
			// The end date runs from the chosen start date using the duration, its type, and the
			// start and cut-off day and month.
			subScriptionDetails.SelectedEndDate = getEndDate(subScriptionDetails.duration, (Constants.Subscriptions.DurationType)subScriptionDetails.durationType, subScriptionDetails.subStartDay, subScriptionDetails.cutOffDay, subScriptionDetails.SelectedDate, subScriptionDetails.SubStartMonth, subScriptionDetails.CutOffMonth, false);
			return subScriptionDetails;
		}

		/// <summary>
		/// Same pricing as the plain renewal, but a product found in the existing subscription's
		/// discount or fixed-price list gets a reduced allocated amount while its start date is
		/// within the discount period.
		/// </summary>
		public SubscriptionDetailsResult GetDiscountedRenewalSubscriptionDetails(SubscriptionDetailsParameters subDetailsParams) {
			// Uses the SubscriptionData instance when one is set, otherwise a new data-access
			// object.
			var subDataAccess = SubscriptionData ?? new Data.Subscriptions();
			SubscriptionDetailsResult subScriptionDetails;
			decimal finalPrice = 0.00M;
			decimal finalOneOffFee = 0.00M;

			if (subDetailsParams == null) { return default(SubscriptionDetailsResult); }
			SubscriptionDetails subTypeDetails = subDetailsParams.SubDetails;
			if (subTypeDetails == null || subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts == null || subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts.Count == 0) {
				subScriptionDetails = subDataAccess.GetSubScriptionDetailsWithPLandStatus(subDetailsParams.SubTypeId, true ,false);
				if (subScriptionDetails.lstMrmSubProducts == null) {
					return subScriptionDetails;
				}
			} else {
				subScriptionDetails = new SubscriptionDetailsResult();
				subScriptionDetails.lstMrmSubProducts = subTypeDetails.SubscriptionRenewalInformation.lstMrmSubProducts;
				subScriptionDetails.duration = subTypeDetails.Duration;
				subScriptionDetails.durationType = Convert.ToInt32(subTypeDetails.DurationTypeInd);
				subScriptionDetails.subStartDay = subTypeDetails.SubscriptionRenewalInformation.subStartDay;
				subScriptionDetails.SubStartMonth = subTypeDetails.SubscriptionRenewalInformation.SubStartMonth;
				subScriptionDetails.cutOffDay = subTypeDetails.SubscriptionRenewalInformation.cutOffDay;
				subScriptionDetails.CutOffMonth = subTypeDetails.SubscriptionRenewalInformation.CutOffMonth;
			}

			subScriptionDetails.lstMrmSubProducts.RemoveAll(p => p.OneOffPaymentInd == Constants.Validation.YesInt);
			// An empty list by default, so the lookup in the loop finds nothing when neither
			// discount nor fixed price applies.
			var discProducts = new SubscriptionProducts();
			
			// Discount wins when both flags are set: only this branch runs, and it loads the
			// stored discount products of the existing subscription.
			if (subDetailsParams.SubscriptionRef > 0 && subDetailsParams.IsDiscounted) {
				discProducts = subDataAccess.GetSubscriptionProducts((int)subDetailsParams.SubscriptionRef);

				// A missing until date, or one on or before 31 Dec 1900, becomes StartDate, so the
				// discount still covers the start date itself. This writes into the caller's
				// parameter object.
				if (!subDetailsParams.DiscountUntil.HasValue || subDetailsParams.DiscountUntil.Value == DateTime.MinValue || subDetailsParams.DiscountUntil.Value <= (new DateTime(1900, 12,31))) {
					subDetailsParams.DiscountUntil = subDetailsParams.StartDate;
				}
			} else if (subDetailsParams.SubscriptionRef > 0 && subDetailsParams.IsFixPrice)  {
				// Each fixed-price row becomes a regular-allocation entry of type Fix whose
				// DiscountToApply is the fixed price, so the calculator below receives the fixed
				// price as its value.
				var fixedProducts = subDataAccess.GetFixedPriceSubscriptionProducts((int)subDetailsParams.SubscriptionRef);
				discProducts.AddRange(fixedProducts.Select(d => new SubscriptionProductDetail(d.ProductID) {
																		AllocationTypeInd = Constants.Validation.YesInt,// Regular...
																		AdjustedPrice = d.FixedPrice,
																		OriginalProductPrice = d.FixedPrice,
																		DiscountToApply = d.FixedPrice,
																		DiscountTypeInd = (byte)DiscountType.Fix
																	}
														 )
				);

				// Same defaulting as the discount date: an absent or pre-1901 FixPriceUntil
				// becomes StartDate.
				if (!subDetailsParams.FixPriceUntil.HasValue || subDetailsParams.FixPriceUntil.Value == DateTime.MinValue || subDetailsParams.FixPriceUntil.Value <= (new DateTime(1900, 12,31))) {
					subDetailsParams.FixPriceUntil = subDetailsParams.StartDate;
				}
			}

			for (int i = 0; i < subScriptionDetails.lstMrmSubProducts.Count; i++) {
				var subProduct = subScriptionDetails.lstMrmSubProducts[i];

				ProductClient = ProductClient ?? new Product();
				// Same product lookup as the plain renewal except for the seventh argument, which
				// is false here.
				var prodDetails = ProductClient.GetProductDetailsOnOverride(subScriptionDetails.lstMrmSubProducts[i].ProductID, Constants.Validation.YesInt, subDetailsParams.PriceLevelId, DateTime.Now, subDetailsParams.MemberId, false, false, Guid.Empty, subDetailsParams.SiteId);
				subProduct = subScriptionDetails.lstMrmSubProducts[i];
				SetSubscriptionProductDetailsOnOverride(ref subProduct, prodDetails, subDetailsParams.StartDate);

				if (subProduct.OneOffPaymentInd == Constants.Validation.YesInt) {
					finalOneOffFee = finalOneOffFee + subProduct.Price;
				}

				// Only the first entry for this product with a regular allocation type is used;
				// others are ignored.
				var existingDisc = discProducts.FirstOrDefault(d => d.ProductId == subProduct.ProductID && d.AllocationTypeInd == Constants.Validation.YesInt);

				// An entry is found only when one of the branches above ran and filled in its
				// until date. Example: with a discount until 31 March, a 1 March start is
				// discounted and a 1 April start pays full Price.
				if (existingDisc != null && existingDisc.DiscountTypeInd > 0 && ((subDetailsParams.IsDiscounted && subDetailsParams.StartDate <= subDetailsParams.DiscountUntil.Value) || (subDetailsParams.IsFixPrice && subDetailsParams.StartDate <= subDetailsParams.FixPriceUntil))) { 

					var disc = new Transport.SubscriptionTypesDiscount();
					// The calculator takes the discount type by its enum name and applies it as a
					// regular-category discount to the repriced Price.
					disc.DiscountTypeRegular = ((DiscountType)existingDisc.DiscountTypeInd).ToString();
					disc.DiscountTypeRegularValue = existingDisc.DiscountToApply;

					var discCalc = new DiscountCalculator(disc);
					
					discCalc.SetCorrectDiscountByCategory(DiscountCategory.Regular);
					subProduct.AllocatedAmount = discCalc.GetDiscountedPrice(subProduct.Price); 
				} else {
					// No matching entry, a zero discount type, or a start date past the period
					// leaves the product at full price.
					subProduct.AllocatedAmount = subProduct.Price;
				}

				subScriptionDetails.lstMrmSubProducts[i] = subProduct;

				finalPrice += subProduct.AllocatedAmount;
			}

			subScriptionDetails.OneOffFee = finalOneOffFee;
			subScriptionDetails.FinalPrice = finalPrice;
			subScriptionDetails.SelectedDate = subDetailsParams.StartDate;
			subScriptionDetails.SelectedEndDate = getEndDate(subScriptionDetails.duration, (Constants.Subscriptions.DurationType)subScriptionDetails.durationType, subScriptionDetails.subStartDay, subScriptionDetails.cutOffDay, subScriptionDetails.SelectedDate, subScriptionDetails.SubStartMonth, subScriptionDetails.CutOffMonth, false);
			return subScriptionDetails;
		}

		/// <summary>
		/// Reads every subscription type and projects each to its SubTypeId.
		/// </summary>
		public IEnumerable<string> GetAllSubTypeIds() {
			using (var subDataAccess = new MeldaRen.Core.Data.Subscriptions()) {
				return subDataAccess.GetAllSubscriptionTypes().Select(st => st.SubTypeId);
			}
		}

		/// <summary>
		/// Delegates to the data layer for a subscription id and price level pair, disposing the
		/// data-access object afterwards.
		/// </summary>
		public bool CanSubBePurchasedForPriceLevel(string subId, string priceLevelId) {
			using (var subDataAccess = new MeldaRen.Core.Data.Subscriptions()) {
				return subDataAccess.CanSubBePurchasedForPriceLevel(subId, priceLevelId);
			}
		}

		/// <summary>
		/// Retrieves the row for SubscriptionRef. Fields are copied only when the data layer
		/// reports Loaded; otherwise DataState becomes Empty and the fields keep their previous
		/// values.
		/// </summary>
		private void Load() {
			var subsData = new Data.Subscriptions();

			var details = subsData.Retrieve(SubscriptionRef);

			if (DataState.Loaded == details.DataState) {
				SetDetails(details);

				DataState = DataState.Loaded;
			} else {
				DataState = DataState.Empty;
			}
		}

		/// <summary>
		/// Copies every loaded value into its backing field, overwriting whatever was held before.
		/// </summary>
		private void SetDetails(SubscriptionDetails details) {		
			_ApplyToLinks = details.ApplyToLinks;
			_ApplyToCorporateLinks = details.ApplyToCorporateLinks;
			_AutoRenewInd = details.AutoRenewInd;
			_CreationDate = details.CreationDate;
			_DiscountConfiguredInd = details.DiscountConfiguredInd;
			_DiscountEndDate = details.DiscountEndDate;
			_DiscountPerpetualInd = details.DiscountPerpetualInd;
			_DiscountReason = details.DiscountReason;
			_EarliestEndDate = details.EarliestEndDate;
			_AllowDuplicateSubscriptions = details.AllowDuplicateSubscriptions;
			_EndDate = details.EndDate;
			_FixedPriceInd = details.FixedPriceInd;
			_FixedPriceUntil = details.FixedPriceUntil;
			_InstalmentDueDay = details.InstalmentDueDay;
			_Instalments = details.Instalments;
			_LinkInd = details.LinkInd;
			_LinkReference = details.LinkReference;
			_MemberId = details.MemberId;
			_NextDebitDate = details.NextDebitDate;
			_OriginalStartDate = details.OriginalStartDate;
			_PayementMethodId = details.PayementMethodId;
			_PerpetualInd = details.PerpetualInd;
			_PrimaryMemberId = details.PrimaryMemberId;
			_PrimaryMemberIdForPrimaryPays = details.PrimaryMemberIdForPrimaryPays;
			_PrimaryPaysInd = details.PrimaryPaysInd;
			_Reason = details.Reason;
			_Reference = details.Reference;
			_RenewalStopDate = details.RenewalStopDate;
			_SiteID = details.SiteID;
			_StartDate = details.StartDate;
			_SubscriptionRef = details.SubscriptionRef;
			_SubTypeId = details.SubTypeId;
			_UsageRemaining = details.UsageRemaining;
			_calendarID = details.CalendarID;
			_Description = details.Description;

			_CheckExpiryDateInd = details.checkExpiryDateInd;
			_MaximumUsage = details.MaximumUsage;
			_durationTypeind = details.DurationTypeInd;
			_Duration = details.Duration;
			_webBookable = details.WebPurchaseInd;
			_payementMethodDescription = details.PaymentDescription;
			_CollectionInterfaceInd = details.CollectionInterfaceInd;
			_secondLanguageDescription = details.SecondLanguageDescription;
			_payMethodSecondLangDesc = details.PayMethodSecondLangDesc;
			_ForeColor = details.ForeColor;
			_BackColor = details.BackColor;
			_Priority = details.Priority;
			_PreventConcurrencyInd = details.PreventConcurrencyInd;
			_calendarData = details.CalendarData;

			_OriginalRenewalStopDate = details.OriginalRenewalStopDate;
			_CancellationNoticePeriod = details.CancellationNoticePeriod;
			_promotionCodeApplied = details.PromotionCodeApplied;
			_promotionID = details.PromotionID;
			_RestrictToCorporateLink = details.RestrictToCorporateLink;
			_OriginalEndDate = details.OriginalEndDate;
			_OriginalEarliestEndDate = details.OriginalEarliestEndDate;
			_LinkedDocuments = details.LinkedDocuments;
			_ProRataInd = details.ProRataInd;
			_NewMembershipEmailId = details.NewMembershipEmailId;
			_BlockNewMembershipEmail = details.BlockNewMembershipEmail;
			_NewMembershipEmailSent = details.NewMembershipEmailSent;
		}

		/// <summary>
		/// Builds a new details object from the fields. It writes a subset of what SetDetails
		/// reads: Description, Duration, DurationTypeInd, MaximumUsage, calendar data and several
		/// others are not written here.
		/// </summary>
		internal SubscriptionDetails GetDetails() {
			SubscriptionDetails details = new SubscriptionDetails();

			details.ApplyToCorporateLinks = _ApplyToCorporateLinks;
			details.ApplyToLinks = _ApplyToLinks;
			details.AutoRenewInd = _AutoRenewInd;
			details.BackColor = _BackColor;
			details.CreationDate = _CreationDate;
			details.DiscountConfiguredInd = _DiscountConfiguredInd;
			details.DiscountEndDate = _DiscountEndDate;
			details.DiscountPerpetualInd = _DiscountPerpetualInd;
			details.DiscountReason = _DiscountReason;
			details.EarliestEndDate = _EarliestEndDate;
			details.AllowDuplicateSubscriptions = _AllowDuplicateSubscriptions;
			details.EndDate = _EndDate;
			details.FixedPriceInd = _FixedPriceInd;
			details.FixedPriceUntil = _FixedPriceUntil;
			details.ForeColor = _ForeColor;
			details.InstalmentDueDay = _InstalmentDueDay;
			details.Instalments = _Instalments;
			details.LinkInd = _LinkInd;
			details.LinkReference = _LinkReference;
			details.MemberId = _MemberId;
			details.NextDebitDate = _NextDebitDate;
			details.OriginalStartDate = _OriginalStartDate;
			details.PayementMethodId = _PayementMethodId;
			details.PerpetualInd = _PerpetualInd;
			details.PrimaryMemberId = _PrimaryMemberId;
			details.PrimaryMemberIdForPrimaryPays = _PrimaryMemberIdForPrimaryPays;
			details.PrimaryPaysInd = _PrimaryPaysInd;
			details.Priority = _Priority;
			details.PreventConcurrencyInd = _PreventConcurrencyInd;
			details.Reason = _Reason;
			details.Reference = _Reference;
			details.RenewalStopDate = _RenewalStopDate;
			details.SiteID = _SiteID;
			details.StartDate = _StartDate;
			details.SubscriptionRef = _SubscriptionRef;
			details.SubTypeId = _SubTypeId;
			details.UsageRemaining = _UsageRemaining;
			details.PaymentDescription = _payementMethodDescription;
			details.CollectionInterfaceInd = _CollectionInterfaceInd;
			details.PromotionCodeApplied = _promotionCodeApplied;
			details.PromotionID = _promotionID;
			details.LinkedDocuments = _LinkedDocuments;
			details.NewMembershipEmailId = _NewMembershipEmailId;
			details.BlockNewMembershipEmail = _BlockNewMembershipEmail;
			details.NewMembershipEmailSent = _NewMembershipEmailSent;

			return details;
		}

		/// <summary>
		/// Both wrappers recompute paid, owing and owing-to-date together, since they come from one
		/// pass over the invoices.
		/// </summary>
		private void SetAmountOwing() {
			SetAmountPaidAndSetAmountOwing();
		}

		private void SetAmountPaid() {
			SetAmountPaidAndSetAmountOwing();
		}

		/// <summary>
		/// The three totals are reset first, so each call recalculates from scratch rather than
		/// adding to old values.
		/// </summary>
		private void SetAmountPaidAndSetAmountOwing() {
			_AmountPaid = 0;
			_AmountOwing = 0;
			_AmountOwingToDate = 0;
			SaleInvoices temp;
			if (_LinkInd && _LinkReference.HasValue) {
				temp = SubscriptionLinkInvoices;
			} else {
				temp = SubscriptionInvoices;
			}

			// With one or no instalments, AmountPaid is the paid amount of the latest invoice
			// already due, ignoring void and credit-note invoices; it stays 0 when none qualifies.
			if (Instalments <= 1) {
				if (temp.Count > 0) {
					SaleInvoice invoice = GetLastInvoice(temp);
					_AmountPaid = invoice == null ? 0.00m : invoice.AmountPaid;
				}
			}

			// Every non-void invoice, credit notes included, adds its unpaid remainder to
			// AmountOwing; only those already past due add to AmountOwingToDate. Example with two
			// instalments: 50 total paid 50 due last month plus 50 total paid 0 due next month
			// gives paid 50, owing 50, owing to date 0.
			foreach (SaleInvoice t in temp) {
				if (t.StatusInd != Constants.SaleInvoice.StatusInd.Void) {
					if (Instalments > 1) {
						_AmountPaid = _AmountPaid + t.AmountPaid;
					}
					_AmountOwing = _AmountOwing + (t.Total - t.AmountPaid);
					if (t.DueDate < DateTime.Now) {
						_AmountOwingToDate = _AmountOwingToDate + (t.Total - t.AmountPaid);
					}
				}
			}
		}

		/// <summary>
		/// Gets the last invoice based on due date.
		/// </summary>
		/// <param name="invoices">The invoices.</param>
		/// <returns><see cref="SaleInvoice"/> this is based on the furthest date back</returns>
		private SaleInvoice GetLastInvoice(SaleInvoices invoices) {
			// Keeps invoices due before now that are neither void nor credit notes, and orders
			// them latest due date first, so the most recent past-due invoice is returned.
			var invoice = invoices.Where(s => s.DueDate < DateTime.Now).Where(s => s.StatusInd != Constants.SaleInvoice.StatusInd.Void && s.StatusInd != Constants.SaleInvoice.StatusInd.Credit_Note).OrderByDescending(s => s.DueDate);

			// An empty filtered sequence gives null.
			if (invoice.Count() > 0)
				return invoice.ElementAt(0);
			return null;
		}

		/// <summary>
		/// Gets the last invoice based on due date. Any date is assumed.
		/// </summary>
		/// <param name="invoices">The invoices.</param>
		/// <returns><see cref="SaleInvoice"/> this is based on the furthest date back</returns>
		private SaleInvoice GetLastInvoiceAnyDate(SaleInvoices invoices) {
			// Same filter without the due-date limit, so this can return an invoice that falls due
			// in the future.
			var invoice = invoices.Where(s => s.StatusInd != Constants.SaleInvoice.StatusInd.Void && s.StatusInd != Constants.SaleInvoice.StatusInd.Credit_Note).OrderByDescending(s => s.DueDate);

			if (invoice.Count() > 0)
				return invoice.ElementAt(0);
			return null;
		}
		
		/// <summary>
		/// Most outcomes are OR-ed into _status, so flags from an earlier call remain. The
		/// In_Arrears and Paid_To_Date outcomes replace _status outright, and the flags after the
		/// invoice decision are then OR-ed on top.
		/// </summary>
		private void SetStatus() {
			SaleInvoices temp;
			if (_LinkInd && _LinkReference.HasValue) {
				temp = SubscriptionLinkInvoices;
			} else {
				temp = SubscriptionInvoices;
			}

			// The invoice set is chosen the same way as for the amount totals.
			if (temp.Count < 1) {
				_status |= Constants.SubscriptionStatus.No_Invoices;
			} else {
				SaleInvoice invoice = GetLastInvoice(temp);

				// No past-due invoice: if any non-void, non-credit-note invoice exists at all, it
				// is still to come, giving Nothing_Due_Yet; otherwise Nothing_Due.
				if (invoice == null) {
					invoice = GetLastInvoiceAnyDate(temp);

					if (invoice == null) {
						_status |= Constants.SubscriptionStatus.Nothing_Due;
					} else {
						_status |= Constants.SubscriptionStatus.Nothing_Due_Yet;
					}
				} else {
					// A subscription whose original start is still in the future is flagged
					// Not_Yet_Started without inspecting the invoice's state.
					if (OriginalStartDate > DateTime.Now) {
						_status |= Constants.SubscriptionStatus.Not_Yet_Started;
					} else {
						// Credited invoices are excluded here even though GetLastInvoice can
						// return them; they lead to Nothing_Due.
						if (invoice.StatusInd != Constants.SaleInvoice.StatusInd.Void
							&& invoice.StatusInd != Constants.SaleInvoice.StatusInd.Credited && invoice.StatusInd != Constants.SaleInvoice.StatusInd.Credit_Note) {
							if (invoice.DueDate <= DateTime.Now) {
								// An unpaid or part-paid latest invoice means arrears. Otherwise
								// arrears depend on AmountOwingToDate across all invoices.
								// Example: the latest invoice is paid but an older one still owes
								// 10.00, giving In_Arrears.
								if (invoice.StatusInd == Constants.SaleInvoice.StatusInd.None || invoice.StatusInd == Constants.SaleInvoice.StatusInd.Part_Paid) {
									_status = Constants.SubscriptionStatus.In_Arrears;
								} else {
									if (AmountOwingToDate > 0.00m)
										_status = Constants.SubscriptionStatus.In_Arrears;
									else
										_status = Constants.SubscriptionStatus.Paid_To_Date;
								}
							} else {
								if (invoice.StatusInd == Constants.SaleInvoice.StatusInd.Paid) {
									if (AmountOwingToDate > 0.00m)
										_status = Constants.SubscriptionStatus.In_Arrears;
									else
										_status = Constants.SubscriptionStatus.Paid_To_Date;
								} else {
									_status |= Constants.SubscriptionStatus.Nothing_Due_Yet;
								}
							}
						} else {
							_status |= Constants.SubscriptionStatus.Nothing_Due;
						}
					}
				}
			}

			// These flags are added after the invoice decision, so they survive the outright
			// assignments above.
			if (PrimaryPaysInd)
				_status |= Constants.SubscriptionStatus.Primary_Pays;

			// Used applies only to subscriptions with a usage limit whose remaining count is
			// exactly zero.
			if (MaximumUsage > 0 && UsageRemaining != null && UsageRemaining == 0) {
				_status |= Constants.SubscriptionStatus.Used;
			}

			// Compared with today's date, so a subscription whose end date is today is not yet
			// Expired.
			if (EndDate < DateTime.Now.Date) {
				_status |= Constants.SubscriptionStatus.Expired;
			}

			// Linked subscriptions get a flag for each kind of link they apply to, primary and
			// corporate independently.
			if (ApplyToLinks && LinkInd) {
				_status |= Constants.SubscriptionStatus.Primarys_Subscription;
			}

			if (ApplyToCorporateLinks && LinkInd) {
				_status |= Constants.SubscriptionStatus.Corporate_Contacts_Subscription;
			}
		}

		/// <summary>
		/// Repeats the SetStatus decision into _statusForPrimaryPays. The only difference is the
		/// invoice set: an unlinked primary-pays subscription is judged on its primary-pays
		/// invoices.
		/// </summary>
		private void SetStatusWithPrimaryPaysCheckDoneProperly() {
			SaleInvoices temp;
            if (_LinkInd && _LinkReference.HasValue) {
                temp = SubscriptionLinkInvoices;
            } else {
                // Linked subscriptions still use link invoices even when primary pays is set,
                // because the link check comes first.
                if (_PrimaryPaysInd) {
                    //here we have to get Primary Pays Invoices only and set Status
                    temp = SubscriptionPrimaryPaysInvoices;
                } else {
                    temp = SubscriptionInvoices;
                }
            }

            // From here the branches match SetStatus, including the outright assignments for
            // In_Arrears and Paid_To_Date that clear earlier flags in _statusForPrimaryPays.
            if (temp.Count < 1) {
                _statusForPrimaryPays |= Constants.SubscriptionStatus.No_Invoices;
            } else {
                SaleInvoice invoice = GetLastInvoice(temp);

                if (invoice == null) {
                    invoice = GetLastInvoiceAnyDate(temp);

                    if (invoice == null) {
                        _statusForPrimaryPays |= Constants.SubscriptionStatus.Nothing_Due;
                    } else {
                        _statusForPrimaryPays |= Constants.SubscriptionStatus.Nothing_Due_Yet;
                    }
                } else {
                    if (OriginalStartDate > DateTime.Now) {
                        _statusForPrimaryPays |= Constants.SubscriptionStatus.Not_Yet_Started;
                    } else {
                        if (invoice.StatusInd != Constants.SaleInvoice.StatusInd.Void
                            && invoice.StatusInd != Constants.SaleInvoice.StatusInd.Credited && invoice.StatusInd != Constants.SaleInvoice.StatusInd.Credit_Note) {
                            if (invoice.DueDate <= DateTime.Now) {
                                if (invoice.StatusInd == Constants.SaleInvoice.StatusInd.None || invoice.StatusInd == Constants.SaleInvoice.StatusInd.Part_Paid) {
                                    _statusForPrimaryPays = Constants.SubscriptionStatus.In_Arrears;
                                } else {
                                    // AmountOwingToDate is read from the same property as in
                                    // SetStatus, not from the primary-pays invoice set chosen
                                    // above.
                                    if (AmountOwingToDate > 0.00m)
                                        _statusForPrimaryPays = Constants.SubscriptionStatus.In_Arrears;
                                    else
                                        _statusForPrimaryPays = Constants.SubscriptionStatus.Paid_To_Date;
                                }
                            } else {
                                if (invoice.StatusInd == Constants.SaleInvoice.StatusInd.Paid) {
                                    if (AmountOwingToDate > 0.00m)
                                        _statusForPrimaryPays = Constants.SubscriptionStatus.In_Arrears;
                                    else
                                        _statusForPrimaryPays = Constants.SubscriptionStatus.Paid_To_Date;
                                } else {
                                    _statusForPrimaryPays |= Constants.SubscriptionStatus.Nothing_Due_Yet;
                                }
                            }
                        } else {
                            _statusForPrimaryPays |= Constants.SubscriptionStatus.Nothing_Due;
                        }
                    }
                }
            }

            // Trailing flags are OR-ed on after the invoice decision, as in SetStatus, so they
            // survive its outright assignments.
            if (PrimaryPaysInd)
                _statusForPrimaryPays |= Constants.SubscriptionStatus.Primary_Pays;

            if (MaximumUsage > 0 && UsageRemaining != null && UsageRemaining == 0) {
                _statusForPrimaryPays |= Constants.SubscriptionStatus.Used;
            }

            if (EndDate < DateTime.Now.Date) {
                _statusForPrimaryPays |= Constants.SubscriptionStatus.Expired;
            }

            if (ApplyToLinks && LinkInd) {
                _statusForPrimaryPays |= Constants.SubscriptionStatus.Primarys_Subscription;
            }

            if (ApplyToCorporateLinks && LinkInd) {
                _statusForPrimaryPays |= Constants.SubscriptionStatus.Corporate_Contacts_Subscription;
            }
		}
	}
}
