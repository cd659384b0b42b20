/*
 * Turns subscription rows from a SqlDataReader into SubscriptionDetails objects and writes
 * subscription changes through stored procedures. ReadDataReader reads a fixed set of columns
 * directly. It reads a further set only when the result set contains them and they are not DBNull,
 * and it splits colon-separated strings back into notice-period and contract-term numbers. The
 * insert, roll and instalment methods follow one pattern: ResetParameters, a series of
 * SetInputParameter calls, ExecuteStoredProc, then ResetParameters again. Both insert methods call
 * GCUSP_InsertSubscription and build the same ContractTerm and CancellationNoticePeriod strings
 * that the reader later splits.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
	/// <summary>
	/// This object represents the properties and methods of a Subscriptions.
	/// </summary>
	public partial class Subscriptions : BaseDataObject, ISubscriptionData
	{
        #region Read methods

        /// <summary>
        /// Maps the reader's current row, so the caller must already have advanced the reader with
        /// Read. Columns read through the indexer without a ColumnExists check must be in the
        /// result set, or the name lookup throws. Boolean and Int32 conversions throw on DBNull,
        /// while Convert.ToString turns DBNull into an empty string.
        /// </summary>
        SubscriptionDetails ReadDataReader(SqlDataReader dr)
        {
        	SubscriptionDetails result = new SubscriptionDetails();
            result.AutoRenewInd = Convert.ToBoolean(dr[AutoRenewInd]);
        	result.CreationDate = GetValue<DateTime>(CreationDate, dr); ;
        	result.DiscountConfiguredInd = Convert.ToBoolean(dr[DiscountConfiguredInd]);
        	result.EndDate = GetValue<DateTime>(EndDate, dr);
        	result.DiscountPerpetualInd = Convert.ToBoolean(dr[DiscountPerpetualInd]);
        	result.DiscountReason = Convert.ToString(dr[DiscountReason]);
        	// A stored date on or before 31 Dec 1900 counts as "no discount end date". For
        	// example, 1900-01-01 gives null and 1901-01-01 is kept. A null column also stays
        	// null, because a lifted comparison with null is false.
        	result.DiscountEndDate = GetValue<DateTime?>(DiscountEndDate, dr) > new DateTime(1900, 12, 31) ? GetValue<DateTime?>(DiscountEndDate, dr) : null;
        	result.EarliestEndDate = GetValue<DateTime?>(EarliestEndDate, dr);
        	result.EndDate = GetValue<DateTime>(EndDate, dr) ;
        	result.FixedPriceInd = Convert.ToBoolean(dr[FixedPriceInd]);
        	result.FixedPriceUntil = GetValue<DateTime>(FixedPriceUntil, dr);
        	result.InstalmentDueDay = GetValue<Int16>(InstalmentDueDay, dr);
        	result.Instalments = GetValue<Int16>(Instalments, dr);
            result.ApplyToLinks = Convert.ToBoolean(dr[ApplyToLinksInd]);
            result.ApplyToCorporateLinks = Convert.ToBoolean(dr[ApplyToCorporateLinksInd]);
        	result.LinkInd = Convert.ToBoolean(dr[LinkInd]);
        	result.LinkReference = GetValue<int>(LinkReference, dr);
        	result.MemberId = Convert.ToInt32(dr[MemberId]);
        	result.OriginalStartDate = GetValue<DateTime>(OriginalStartDate, dr) ;
        	// The target property is spelled PayementMethodId on SubscriptionDetails, so renaming
        	// the column constant does not rename it.
        	result.PayementMethodId = Convert.ToString(dr[PaymentMethodId]);
        	result.PerpetualInd = Convert.ToBoolean(dr[PerpetualInd]);
        	result.PrimaryPaysInd = Convert.ToBoolean(dr[PrimaryPaysInd]);
        	result.Reason = Convert.ToString(dr[Reason]);
        	result.Reference = GetValue<string>(Reference, dr); ;
        	result.RenewalStopDate = GetValue<DateTime?>(RenewalStopDate, dr);
        	result.SiteID = GetValue<string>(SiteID, dr);
        	result.StartDate = GetValue<DateTime>(StartDate, dr);
        	result.SubscriptionRef = Convert.ToInt32(dr[SubscriptionRef]);
        	result.SubTypeId = Convert.ToString(dr[SubTypeId]);
        	result.UsageRemaining = GetValue<Int16>(UsageRemaining, dr) ;
        	result.CalendarID = Convert.ToString(dr[CalendarID]);
        	result.Description = GetValue<string>(Description, dr); ;
        	result.checkExpiryDateInd = Convert.ToBoolean(dr[CheckExpiryDateInd]);
        	result.MaximumUsage = GetValue<Int16>(MaximumUsage, dr);
        	result.Duration = Convert.ToInt32(dr[Duration]);
        	// The integer is cast straight to DurationType with no range check, so a number with
        	// no matching member still gets through as an enum value.
        	result.DurationTypeInd = (DurationType)Convert.ToInt32(dr[DurationTypeInd]);
            result.WebPurchaseInd = Convert.ToBoolean(dr[WebBookable]);
            // This uses the same cast-without-validation approach as DurationTypeInd, here
            // producing a CollectionInterfaceInd value.
            result.CollectionInterfaceInd = (CollectionInterfaceInd)Convert.ToInt32(dr[CollectionInterfaceInd]);
            result.PaymentDescription = Convert.ToString(dr[PaymentDescription]);
            result.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
            result.PayMethodSecondLangDesc = Convert.ToString(dr[PayMethodSecondLangDesc]);
            result.NextDebitDate = GetValue<DateTime?>(NextDebitDate, dr);
            result.OriginalRenewalStopDate = GetValue<DateTime?>(OriginalRenewalStopDate, dr);
            result.OriginalEndDate = GetValue<DateTime?>(OriginalEndDate, dr);
            result.OriginalEarliestEndDate = GetValue<DateTime?>(OriginalEarliestEndDate, dr);
            // GetMemberDocumentsForSubscription runs once for every row mapped, keyed by the row's
            // SubscriptionRef.
            result.LinkedDocuments = GetMemberDocumentsForSubscription(Convert.ToInt32(dr[SubscriptionRef]));

            // From here on, each column is optional: if a query leaves it out or returns DBNull,
            // the property keeps whatever value SubscriptionDetails starts with. This lets queries
            // with different column lists share one mapper.
            if (ColumnExists(AllowDuplicateSubscriptions, dr))
            {
                if (dr[AllowDuplicateSubscriptions] != DBNull.Value)
                {
                    result.AllowDuplicateSubscriptions = GetValue<byte>(AllowDuplicateSubscriptions, dr).ToBool();
                }
            }

            if (ColumnExists(GracePeriod, dr))
            {
                if (dr[GracePeriod] != DBNull.Value)
                {
                    result.GracePeriod = GetValue<int?>(GracePeriod, dr);
                }
            }

            if (ColumnExists(EarliestRenewalDuration, dr))
            {
                if (dr[EarliestRenewalDuration] != DBNull.Value)
                {
                    result.EarliestRenewalDuration = GetValue<int?>(EarliestRenewalDuration, dr);
                }
            }

            // This block uses a literal column name rather than a constant, so a rename must be
            // made here by hand.
            if (ColumnExists("PromotionID", dr))
            {
                if (dr["PromotionID"] != DBNull.Value)
                {
                    result.PromotionID = Convert.ToInt32(dr["PromotionID"]);
                }
            }

            if (ColumnExists(PromotionCodeApplied, dr))
            {
                if (dr[PromotionCodeApplied] != DBNull.Value)
                {
                    result.PromotionCodeApplied = Convert.ToString(dr[PromotionCodeApplied]);
                }
            }

            if (ColumnExists(BackColor, dr))
            {
                if (dr[BackColor] != DBNull.Value)
                {
                    // The colour is stored as an integer and passed through
                    // ColorHelper.ColorHexConverter before being put on the result; ForeColor
                    // below is handled the same way.
                    result.BackColor = ColorHelper.ColorHexConverter(Convert.ToInt32(dr[BackColor]));
                }
            }

            if (ColumnExists(ForeColor, dr))
            {
                if (dr[ForeColor] != DBNull.Value)
                {
                    result.ForeColor = ColorHelper.ColorHexConverter(Convert.ToInt32(dr[ForeColor]));
                }
            }

            if (ColumnExists(Priority, dr))
            {
                if (dr[Priority] != DBNull.Value)
                {
                    result.Priority = Convert.ToInt32(dr[Priority]);
                }
            }

            if (ColumnExists(PrimaryMemberId, dr))
            {
                if (dr[PrimaryMemberId] != DBNull.Value)
                {
                    result.PrimaryMemberId = Convert.ToInt32(dr[PrimaryMemberId]);
                }
            }

            if (ColumnExists(PreventConcurrencyInd, dr))
            {
                if (dr[PreventConcurrencyInd] != DBNull.Value)
                {
                    result.PreventConcurrencyInd = Convert.ToInt32(dr[PreventConcurrencyInd]);
                }
            }

            if (ColumnExists(OriginalCancellationNoticePeriod, dr))
            {
                if (dr[OriginalCancellationNoticePeriod] != DBNull.Value)
                {
                    // Both outer checks have already passed at this point, so the expression
                    // produces the column's text. It falls back to an empty string only when the
                    // field is missing or null.
                    var cancellationNoticePeriod = dr.FieldExists(OriginalCancellationNoticePeriod) && dr[OriginalCancellationNoticePeriod] != DBNull.Value ? Convert.ToString(dr[OriginalCancellationNoticePeriod]) : string.Empty;
                    if (!string.IsNullOrEmpty(cancellationNoticePeriod))
                    {
                        // The expected shape is "units:unitType", the same shape as the
                        // CancellationNoticePeriod string the insert methods build. For example,
                        // "3:1" gives Duration 3 and unit type 1. Any string that does not split
                        // into exactly two parts leaves CancellationNoticePeriod unset.
                        var split = cancellationNoticePeriod.Split(':');
                        if (split.Count() == 2)
                        {
                            int cancelIndTemp = 0;
                            // A part that is not a valid integer becomes 0 rather than causing an
                            // error, so "x:1" gives Duration 0.
                            var unit = int.TryParse(split[0], out cancelIndTemp) ? cancelIndTemp : 0;
                            var unitType = int.TryParse(split[1], out cancelIndTemp) ? cancelIndTemp : 0;

                            // A negative unit type maps to NONE. Otherwise Enum.Parse reads the
                            // digits as a number, which it accepts even when no named member has
                            // that value.
                            result.CancellationNoticePeriod = new NoticePeriod()
                            {
                                Duration = unit,
                                DurationType = unitType >= 0 ? (NoticeDurationType)Enum.Parse(typeof(NoticeDurationType), unitType.ToString()) : NoticeDurationType.NONE
                            };
                        }
                    }
                }
            }

            if (ColumnExists(OriginalContractTerm, dr))
            {
                if (dr[OriginalContractTerm] != DBNull.Value)
                {
                    var contractTerm = Convert.ToString(dr[OriginalContractTerm]);
                    if (!string.IsNullOrEmpty(contractTerm))
                    {
                        // The expected shape is "units:unitType:startupType", matching the
                        // ContractTerm string the insert methods build. For example, "12:2:1"
                        // gives Units 12, UnitType 2 and SubStartupType 1. Any other number of
                        // parts leaves all three unset, and a part that is not a number becomes 0.
                        var split = contractTerm.Split(':');
                        if (split.Count() == 3)
                        {
                            int temp = 0;

                            result.Units = int.TryParse(split[0], out temp) ? temp : 0;
                            result.UnitType = int.TryParse(split[1], out temp) ? temp : 0;
                            result.SubStartupType = int.TryParse(split[2], out temp) ? temp : 0;
                        }    
                    }
                }
            }

            if (ColumnExists(RestrictToCorporateLinkInd, dr))
            {
                if (dr[RestrictToCorporateLinkInd] != DBNull.Value)
                {
                    result.RestrictToCorporateLink = Convert.ToBoolean(dr[RestrictToCorporateLinkInd]);
                }
            }

            if (ColumnExists(PrimaryMemberIdForPrimaryPays, dr))
            {
                if (dr[PrimaryMemberIdForPrimaryPays] != DBNull.Value)
                {
                    result.PrimaryMemberIdForPrimaryPays = Convert.ToInt32(dr[PrimaryMemberIdForPrimaryPays]);
                }
            }

            if (ColumnExists(ProRataInd, dr))
            {
                if (dr[ProRataInd] != DBNull.Value)
                {
                    result.ProRataInd = Convert.ToBoolean(dr[ProRataInd]);
                }
            }

            if (ColumnExists(NewMembershipEmailId, dr))
            {
                if (dr[NewMembershipEmailId] != DBNull.Value)
                {
                    result.NewMembershipEmailId = Convert.ToInt32(dr[NewMembershipEmailId]);
                }
            }

            if (ColumnExists(BlockNewMembershipEmail, dr))
            {
                if (dr[BlockNewMembershipEmail] != DBNull.Value)
                {
                    result.BlockNewMembershipEmail = Convert.ToBoolean(dr[BlockNewMembershipEmail]);
                }
            }

            // Unlike the other optional columns, this one has no DBNull check, so when the column
            // is present it must hold an integral value. Enum.ToObject rejects DBNull.
            if (ColumnExists(NewMembershipEmailSent, dr))
            {
                var sent = (NewMembershipEmailSentStatus)Enum.ToObject(typeof(NewMembershipEmailSentStatus), dr[NewMembershipEmailSent]);
                result.NewMembershipEmailSent = sent;
            }

        	// The object is marked as Loaded only after every column has been mapped, so an
        	// exception partway through never returns a half-filled object.
        	result.DataState = DataState.Loaded;

        	return result;
        }

        #endregion
        /// <summary>
        /// Builds the parameter set for GCUSP_InsertSubscription. Optional values such as earliest
        /// end date, discount details, acceptance dates, next debit date, renewal stop date,
        /// instalment day and membership configs are only added when present. Otherwise the
        /// parameter is left out of the call entirely rather than sent as null.
        /// </summary>
        private void InsertSubscription(int autoRenewInd, int duration, int durationType, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef, DateTime? earliestEndDate, string originalPriceLevelId, string originalStatusId, DateTime? termsAcceptedDate, DateTime? healthStatementAcceptedDate, SubscriptionProducts subscriptionProducts, DateTime? nextDebitDate, DateTime? renewalStopDate, byte primaryPays, int? installmentDueDay, MembershipConfigs memConfigs = null, NewMembershipEmailSentStatus newMembershipEmailSent = NewMembershipEmailSentStatus.Never)
        {
            // This clears parameters left by earlier calls on this object before the new set is
            // built.
            ResetParameters();

            SetInputParameter("@AutoRenewInd", SqlDbType.Int, autoRenewInd);  
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);         
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);   
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);       
            // The payment method, site, subscription type, price level and status parameters are
            // declared as NVarChar with a size of 15.
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar,15,paymentMethodId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar,15,subType);
            SetInputParameter("@LinkInd", SqlDbType.Int, linkInd);             
            SetInputParameter("@LinkRef", SqlDbType.Int, linkRef);


            // DateTime.MinValue is treated as "not set". It also falls below the range of the SQL
            // DateTime type, which begins in 1753, so it cannot be sent.
            if (earliestEndDate != null && earliestEndDate.Value > DateTime.MinValue) SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, earliestEndDate.Value);

            SetInputParameter("@OriginalPriceLevelId", SqlDbType.NVarChar,15, originalPriceLevelId);
            SetInputParameter("@OriginalStatusId", SqlDbType.NVarChar, 15, originalStatusId);

            // Discount parameters are only sent when the product collection has at least one item.
            // An empty or null collection leaves all four discount parameters out.
            if (subscriptionProducts != null && subscriptionProducts.Count > 0)
            {
                // Any positive discount type is reduced to 1, so 2 is sent as 1. This writes back
                // to the caller's SubscriptionProducts object, and later readers of that object
                // will see 1. Zero or negative values are sent unchanged.
                if (subscriptionProducts.DiscountTypeInd > 0)
                {
                    subscriptionProducts.DiscountTypeInd = 1;
                }

                SetInputParameter("@DiscountConfiguredInd", SqlDbType.Int, subscriptionProducts.DiscountTypeInd);
                if (subscriptionProducts.DiscountUntilDate.HasValue)
                    SetInputParameter("@DiscountUntilDate", SqlDbType.DateTime, subscriptionProducts.DiscountUntilDate);
                SetInputParameter("@DiscountReason", SqlDbType.NVarChar, 50, subscriptionProducts.DiscountsReason);
                SetInputParameter("@DiscountPerpetual", SqlDbType.TinyInt, subscriptionProducts.IsPerpetual ? 1 : 0);
            }
            if (termsAcceptedDate.HasValue)
                SetInputParameter("@TermsAcceptedDate", SqlDbType.DateTime, termsAcceptedDate.Value);
            if (healthStatementAcceptedDate.HasValue)
                SetInputParameter("@HealthStatementAcceptedDate", SqlDbType.DateTime, healthStatementAcceptedDate.Value);

            if (nextDebitDate.HasValue)
            {
                SetInputParameter("@NextDebitDate", SqlDbType.DateTime, nextDebitDate.Value);
            }

            // The byte is sent as a Bit parameter.
            SetInputParameter("@PrimaryPays", SqlDbType.Bit, primaryPays);

            if (renewalStopDate.HasValue)
                SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, renewalStopDate.Value);

            if (installmentDueDay.HasValue)
                SetInputParameter("@InstallmentDueDay", SqlDbType.SmallInt, installmentDueDay.Value);

            if (memConfigs != null)
            {
                // For example, contract units 12, unit type 2 and term type 1 produce "12:2:1".
                // ReadDataReader splits this three-part form back into Units, UnitType and
                // SubStartupType.
                SetInputParameter("@ContractTerm", SqlDbType.NVarChar, String.Format("{0}:{1}:{2}", memConfigs.ContractTermUnits, memConfigs.ContractTermsUnitType, memConfigs.ContractTermsType));
                // This produces the two-part "units:unitType" form that ReadDataReader turns back
                // into a NoticePeriod.
                SetInputParameter("@CancellationNoticePeriod", SqlDbType.NVarChar, String.Format("{0}:{1}", memConfigs.CancellationUnits, memConfigs.CancellationUnitType));
            }

            // Only Unsent is sent as 1; Never and every other status value are sent as 0.
            SetInputParameter("@NewMembershipEmailSent", SqlDbType.TinyInt, newMembershipEmailSent == NewMembershipEmailSentStatus.Unsent ? 1 : 0);

            int resultSet = 0;
            // resultSet is passed by reference but not read afterwards.
            ExecuteStoredProc("GCUSP_InsertSubscription", ref resultSet);

            // Resetting again after execution keeps this call's parameters from reaching the next
            // stored procedure run on the same object.
            ResetParameters();
        }


        /// <summary>
        /// Sends the same parameters to the same stored procedure as InsertSubscription. It also
        /// always sets FixedPriceInd to 1 and adds PerpetualInd and Reason. FixedPriceUntil is
        /// added only for a non-perpetual fixed price.
        /// </summary>
        private void InsertSubscriptionWithFixPrice(int autoRenewInd, int duration, int durationType, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef, DateTime? earliestEndDate, string originalPriceLevelId, string originalStatusId, DateTime? termsAcceptedDate, DateTime? healthStatementAcceptedDate, SubscriptionProducts subscriptionProducts, DateTime? nextDebitDate, DateTime? renewalStopDate, byte primaryPays, bool fixIsPerpetual, DateTime? fixedPriceUntil, string reason, int? installmentDueDay, MembershipConfigs memConfigs = null, NewMembershipEmailSentStatus newMembershipEmailSent = NewMembershipEmailSentStatus.Never)
        {
            ResetParameters();

            SetInputParameter("@AutoRenewInd", SqlDbType.Int, autoRenewInd);  
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);         
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);   
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);       
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar,15,paymentMethodId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar,15,subType);
            SetInputParameter("@LinkInd", SqlDbType.Int, linkInd);             
            SetInputParameter("@LinkRef", SqlDbType.Int, linkRef);
            SetInputParameter("@FixedPriceInd", SqlDbType.Bit, 1);
            SetInputParameter("@PerpetualInd", SqlDbType.Bit, fixIsPerpetual ? 1 : 0);
            SetInputParameter("@Reason", SqlDbType.NVarChar, reason);

            // For a non-perpetual fixed price, fixedPriceUntil must have a value, or .Value throws
            // InvalidOperationException. The time is zeroed in the text, so a value at 14:30 is
            // sent as that day at 00:00:00. The "/" in a custom format string is replaced by the
            // current culture's date separator.
            if (!fixIsPerpetual) SetInputParameter("@FixedPriceUntil", SqlDbType.DateTime, fixedPriceUntil.Value.ToString("yyyy/MM/dd 00:00:00"));

            // This applies the same MinValue-means-unset rule as InsertSubscription, since the SQL
            // DateTime type cannot hold DateTime.MinValue.
            if (earliestEndDate != null && earliestEndDate.Value > DateTime.MinValue) SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, earliestEndDate.Value);

            SetInputParameter("@OriginalPriceLevelId", SqlDbType.NVarChar,15, originalPriceLevelId);
            SetInputParameter("@OriginalStatusId", SqlDbType.NVarChar, 15, originalStatusId);
            
            if (subscriptionProducts != null && subscriptionProducts.Count > 0)
            {
                // As in InsertSubscription, a positive discount type is reduced to 1 on the
                // caller's own object.
                if (subscriptionProducts.DiscountTypeInd > 0)
                {
                    subscriptionProducts.DiscountTypeInd = 1;
                }

                SetInputParameter("@DiscountConfiguredInd", SqlDbType.Int, subscriptionProducts.DiscountTypeInd);
                if (subscriptionProducts.DiscountUntilDate.HasValue)
                    SetInputParameter("@DiscountUntilDate", SqlDbType.DateTime, subscriptionProducts.DiscountUntilDate);
                SetInputParameter("@DiscountReason", SqlDbType.NVarChar, 50, subscriptionProducts.DiscountsReason);
                SetInputParameter("@DiscountPerpetual", SqlDbType.TinyInt, subscriptionProducts.IsPerpetual ? 1 : 0);
            }

            if (termsAcceptedDate.HasValue)
                SetInputParameter("@TermsAcceptedDate", SqlDbType.DateTime, termsAcceptedDate.Value);

            if (healthStatementAcceptedDate.HasValue)
                SetInputParameter("@HealthStatementAcceptedDate", SqlDbType.DateTime, healthStatementAcceptedDate.Value);

            if (nextDebitDate.HasValue)
            {
                SetInputParameter("@NextDebitDate", SqlDbType.DateTime, nextDebitDate.Value);
            }

            SetInputParameter("@PrimaryPays",SqlDbType.Bit, primaryPays);

            if (renewalStopDate.HasValue)
            {
                SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, renewalStopDate.Value);
            }

            if (installmentDueDay.HasValue)
            {
                SetInputParameter("@InstallmentDueDay", SqlDbType.SmallInt, installmentDueDay.Value);
            }

            if (memConfigs != null)
            {
                SetInputParameter("@ContractTerm", SqlDbType.NVarChar, String.Format("{0}:{1}:{2}", memConfigs.ContractTermUnits, memConfigs.ContractTermsUnitType, memConfigs.ContractTermsType));
                SetInputParameter("@CancellationNoticePeriod", SqlDbType.NVarChar, String.Format("{0}:{1}", memConfigs.CancellationUnits, memConfigs.CancellationUnitType));
            }

            // Only Unsent is sent as 1 here too.
            SetInputParameter("@NewMembershipEmailSent", SqlDbType.TinyInt, newMembershipEmailSent == NewMembershipEmailSentStatus.Unsent ? 1 : 0);

            int resultSet = 0;
            ExecuteStoredProc("GCUSP_InsertSubscription", ref resultSet);

            ResetParameters();
        }
        /// <summary>
        /// Calls GCUSP_RollSubscription with the member, subscription reference, the new start and
        /// end dates, the usage renew setting and the unverified-date flag. A price level or status
        /// that is null or empty is left out of the call rather than sent blank.
        /// </summary>
        private void RollSubscription(int memberid, DateTime startDate, DateTime endDate, int subRef, UsageRenewSetting usageRenewSetting, string priceLevelId, string status, bool setUnverifiedDate)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            // The UsageRenewSetting value is handed to SetInputParameter as an Int parameter.
            SetInputParameter("@UsageRenewSetting", SqlDbType.Int, usageRenewSetting);
            SetInputParameter("@SetUnVerifiedDateTime", SqlDbType.Bit, setUnverifiedDate);

            if (!string.IsNullOrEmpty(priceLevelId))
            {
                SetInputParameter("@MemberPriceLevelID", SqlDbType.NVarChar, priceLevelId);
            }

            if (!string.IsNullOrEmpty(status))
            {
                SetInputParameter("@MemberStatusID", SqlDbType.NVarChar, status);
            }

            int resultSet = 0;
            ExecuteStoredProc("GCUSP_RollSubscription", ref resultSet);

            ResetParameters();
        }

        /// <summary>
        /// Links a sales invoice to a subscription's instalments through
        /// GCUSP_ConnectInsertSubInstalments, with no roll-forward flag in the call.
        /// </summary>
        private void InsertSubInstalments(int salesInvoiceId, int subsRef)
        { 
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@SubsRef", SqlDbType.Int, subsRef);

            int resultSet = 0;
            ExecuteStoredProc("GCUSP_ConnectInsertSubInstalments", ref resultSet);

            ResetParameters();
        }

        /// <summary>
        /// Calls the same stored procedure as the two-argument overload, but also sends
        /// IsSubRollForward as a Bit. Use this overload when the caller must state whether the
        /// subscription was rolled forward.
        /// </summary>
        private void InsertSubInstalments(int salesInvoiceId, int subsRef, bool isRollForwarded)
        {
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@SubsRef", SqlDbType.Int, subsRef);
            SetInputParameter("@IsSubRollForward", SqlDbType.Bit, isRollForwarded);

            int resultSet = 0;
            ExecuteStoredProc("GCUSP_ConnectInsertSubInstalments", ref resultSet);

            ResetParameters();
        }
	}
}
