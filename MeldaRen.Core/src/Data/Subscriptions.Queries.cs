/*
 * Reads and writes subscription data through stored procedures. It maps subscription rows into
 * detail objects, manages subscription type restrictions and add-on groups, predicts regular
 * payment amounts, loads product prices and deletes a member's subscription. Every method that
 * runs a stored procedure keeps the same order: ResetParameters, then one SetInputParameter (or
 * SetOutputParameter) call per argument, then a single execute call. Callers get back a DataSet, a
 * DataTable or a typed list. The private helpers map a row into SubscriptionDetails and write
 * event-log entries. When a subscription is rolled, they also add correspondence notes for
 * accepted statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using SubscriptionType = MeldaRen.Core.Transport.ResultObjects.SubscriptionType;

namespace MeldaRen.Core.Data
{
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region Helpers

        /// <summary>
        /// Builds a SubscriptionDetails from one row, using the class's column-name members as
        /// indexers. Columns read with a bare Convert.ToInt32 or Convert.ToBoolean must not be
        /// DBNull, or the conversion throws. Those columns are SubscriptionRef, MemberId,
        /// AutoRenewInd, IsRenewable, CutOffDay, CutOffMonth, HasRestrictions and
        /// HasOutstandingPayments. Columns read with Convert.ToString give an empty string for
        /// DBNull rather than null.
        /// </summary>
        private SubscriptionDetails ReturnSubcription(DataRow dr)
        {

            // Nullable columns follow one of three patterns. Dates and optional ints become null.
            // Duration and the indicator enums fall back to 0. Money amounts fall back to
            // Decimal.Zero. PrimaryPaysInd and ApplyToLinks are true only when the column holds
            // exactly 1, so a stored 2 or a null both give false.
            var subscription = new SubscriptionDetails
                                   {
                                       SubscriptionRef = Convert.ToInt32(dr[SubscriptionRef]),
                                       MemberId = Convert.ToInt32(dr[MemberId]),
                                       SubTypeId = Convert.ToString(dr[SubTypeId]),

                                       CreationDate =
                                           !dr.IsNull(CreationDate)
                                               ? Convert.ToDateTime(dr[CreationDate])
                                               : default(DateTime?),
                                       AutoRenewInd = Convert.ToBoolean(dr[AutoRenewInd]),
                                       Description = Convert.ToString(dr[Description]),
                                       SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]),

                                       Duration = dr.IsNull(Duration) ? 0 : Convert.ToInt32(dr[Duration]),
                                       DurationTypeInd = (DurationType)(dr.IsNull(DurationTypeInd) ? 0 : Convert.ToInt32(dr[DurationTypeInd])),
                                       PayementMethodId = Convert.ToString(dr[DefaultPaymentMethodID]),
                                       GracePeriod = dr.IsNull(GracePeriod) ? default(int?) : Convert.ToInt32(dr[GracePeriod]),
                                       EarliestRenewalDuration = dr.IsNull(EarliestRenewalDuration) ? default(int?) : Convert.ToInt32(dr[EarliestRenewalDuration]),
                                       OriginalStartDate = !dr.IsNull(OriginalStartDate) ? Convert.ToDateTime(dr[OriginalStartDate]) : default(DateTime?),
                                       StartDate = !dr.IsNull(StartDate) ? Convert.ToDateTime(dr[StartDate]) : default(DateTime?),
                                       EndDate = !dr.IsNull(EndDate) ? Convert.ToDateTime(dr[EndDate]) : default(DateTime?),
                                       EarliestRenewalDate = !dr.IsNull(EarliestRenewalDate) ? Convert.ToDateTime(dr[EarliestRenewalDate]) : default(DateTime?),
                                       LatestRenewalDate = !dr.IsNull(LatestRenewalDate) ? Convert.ToDateTime(dr[LatestRenewalDate]) : default(DateTime?),
                                       IsRenewable = Convert.ToBoolean(dr[IsRenewable]),
                                       SiteID = Convert.ToString(dr[SiteID]),
                                       CollectionInterfaceInd = (MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd)(dr.IsNull(CollectionInterfaceInd) ? 0 : Convert.ToInt32(dr[CollectionInterfaceInd])),
                                       SubscriptionPaymentDetails =
                                           {
                                               AmountPaid =
                                                   dr.IsNull(AmountPaid) ? Decimal.Zero : Convert.ToDecimal(dr[AmountPaid]),
                                               PaymentMethodID = Convert.ToString(dr[PaymentMethodID]),
                                               PayMethodDesc = Convert.ToString(dr[LastPaymentMethodDesc]),
                                               PayMethodSecondLangDesc = Convert.ToString(dr[LastPaymentMethodSecondDesc]),
                                               Total = dr.IsNull(Total) ? Decimal.Zero : Convert.ToDecimal(dr[Total]),
                                               OutstandingAmount =
                                                   dr.IsNull(OutstandingAmount) ? Decimal.Zero : Convert.ToDecimal(dr[OutstandingAmount]),
                                               LastPaymentDate =
                                                   !dr.IsNull(LastPaymentDate)
                                                       ? Convert.ToDateTime(dr[LastPaymentDate])
                                                       : default(DateTime?),
                                           },
                                       PaymentDescription = Convert.ToString(dr[DefaultPaymentMethodDesc]),
                                       PayMethodSecondLangDesc = Convert.ToString(dr[DefaultPaymentMethodSecondDesc]),
                                       SiteDescription = Convert.ToString(dr[SiteDescription]),
                                       SiteSecondLanguageDescription = Convert.ToString(dr[SiteSecondLanguageDescription]),
                                       WebComments = Convert.ToString(dr[WebComments]),
                                       WebCommentsSecondLanguage = Convert.ToString(dr[WebCommentsSecondLanguage]),
                                       PrimaryPaysInd = ((!dr.IsNull(PrimaryPaysInd)) && (Convert.ToInt32(dr[PrimaryPaysInd]) == 1)),
                                       ApplyToLinks = ((dr[ApplyToLinksInd] != DBNull.Value) && (Convert.ToInt32(dr[ApplyToLinksInd]) == 1)),
                                       UsageRemaining = dr[UsageRemaining] != DBNull.Value ? Convert.ToInt32(dr[UsageRemaining]) : default(int?)
                                   };

            // SubscriptionPaymentDetails above uses a nested initializer without new, so it sets
            // members on the object the property already returns. The renewal information is
            // handled differently: it is read into a local, filled, then assigned back. That way
            // the values reach the subscription even if the getter returns a copy.
            var renewalInformation = subscription.SubscriptionRenewalInformation;
            renewalInformation.cutOffDay = Convert.ToInt32(dr[CutOffDay]);
            renewalInformation.CutOffMonth = Convert.ToInt32(dr[CutOffMonth]);
            renewalInformation.subStartDay = dr.IsNull(DefaultStartDay) ? 0 : Convert.ToInt32(dr[DefaultStartDay]);
            renewalInformation.SubStartMonth = dr.IsNull(DefaultStartMonth) ? 0 : Convert.ToInt32(dr[DefaultStartMonth]);
            // Duration and DurationTypeInd are read a second time here as plain ints, with 0 for
            // null. The subscription keeps them as typed values and the renewal information keeps
            // them as raw numbers.
            renewalInformation.duration = dr.IsNull(Duration) ? 0 : Convert.ToInt32(dr[Duration]);
            renewalInformation.durationType = dr.IsNull(DurationTypeInd) ? 0 : Convert.ToInt32(dr[DurationTypeInd]);
            renewalInformation.Units = dr.IsNull(Units) ? 0 : Convert.ToInt32(dr[Units]);
            renewalInformation.UnitType = dr.IsNull(UnitType) ? 0 : Convert.ToInt32(dr[UnitType]);
            renewalInformation.SubStartupType = dr.IsNull(SubStartupType) ? 0 : Convert.ToInt32(dr[SubStartupType]);
            renewalInformation.HasRestrictions = Convert.ToBoolean(dr[HasRestrictions]);
            renewalInformation.HasOutstandingPayments = Convert.ToBoolean(dr[HasOutstandingPayments]);
            subscription.SubscriptionRenewalInformation = renewalInformation;

            return subscription;
        }

        /// <summary>
        /// Writes one event-log line describing a subscription sale. It returns the result of
        /// WriteEventLog, so false means the log write failed. The sale itself is not touched.
        /// </summary>
        private bool LogSubSaleToPlus2(Transport.ResultObjects.SubscriptionDetailsResult subDetails, string siteID, string userID, int memberID, int? pcId = null)
        {
            // When no PC id is passed, the web PC id from Settings is used. This lets callers
            // outside the web flow supply their own.
            int PCId = pcId.HasValue ? pcId.Value : Settings.GetWebPCID();
            // Both dates use the dd/MM/yyyy pattern, so the log text does not depend on the
            // current culture's date format.
            string logRecord = string.Format(
                       "Subscription: '[{0}] {1}', Start Date: '{2:dd/MM/yyyy}', End Date: '{3:dd/MM/yyyy}'.",
                       subDetails.SubId, subDetails.SubDescription, subDetails.SelectedDate, subDetails.SelectedEndDate);

            EventLog m_Event = new EventLog();
            // The event code and the empty trailing arguments are passed as they stand. Only the
            // message text differs between sales.
            if (!m_Event.WriteEventLog(siteID, 6, userID, PCId, memberID, 0, logRecord, string.Empty, string.Empty, string.Empty, string.Empty))
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Logs a subscription roll as a change from the previous start/end dates to the newly
        /// selected ones. It then records any statement acceptances carried in the parameters as
        /// correspondence notes.
        /// </summary>
        private void LogSubRollToPlus2(Transport.ResultObjects.SubscriptionDetailsResult subDetails, string siteID, string userID, DateTime prevStartDate, DateTime prevEndDate, int memberID, SubscriptionParameters subscriptionParameters)
        {
            // Unlike the sale log, there is no PC id override here; the web PC id is always used.
            int PCId = Settings.GetWebPCID();
            string logRecord = string.Format(
                                      "Subscription: '[{0}] {1}'.",
                                      subDetails.SubId, subDetails.SubDescription);
            // Old and new ranges share one format, for example "'01/02/2023' \ '31/01/2024'". The
            // escaped "\\" in the source is one backslash between the quoted start and end dates.
            var previousDates = string.Format("'{0:dd/MM/yyyy}' \\ '{1:dd/MM/yyyy}'", prevStartDate, prevEndDate);
            var newDates = string.Format("'{0:dd/MM/yyyy}' \\ '{1:dd/MM/yyyy}'",
                                  subDetails.SelectedDate, subDetails.SelectedEndDate);

            EventLog m_Event = new EventLog();
            // The return value of WriteEventLog is not checked here. The notes below are still
            // attempted if the log write fails.
            m_Event.WriteEventLog(siteID, 511, userID, PCId, memberID, 0, logRecord, "Subscription",
                                  "Start Date \\ End Date", previousDates, newDates);

            // With null parameters only the event-log entry is written and no notes are added.
            if (subscriptionParameters != null)
            {
                // Each accepted statement draws its own correspondence id from the
                // "NextCorrespondenceID" counter, so terms and health notes never share an id. The
                // terms note is always added before the health note.
                if (subscriptionParameters.TermsAcceptedDate != null)
                {
                    SystemConfiguration systemConfiguration = new SystemConfiguration();
                    int nextCorrespondenceId =
                        Convert.ToInt32(systemConfiguration.GetNextItemValue("NextCorrespondenceID", siteID, true));
                    // AddCorrespondanceNote throws ArgumentException when validation fails. That
                    // exception leaves this method after the event log has been written. If it
                    // comes from the terms note, the health-statement note is skipped.
                    AddCorrespondanceNote(nextCorrespondenceId, "TermsAndConditions",
                                          subscriptionParameters.TermsAcceptanceNote,
                                          (DateTime)subscriptionParameters.TermsAcceptedDate, subscriptionParameters);
                }

                // Same steps as the terms note. It runs independently of whether terms were
                // accepted, so zero, one or two notes can be added.
                if (subscriptionParameters.HealthStatementAcceptedDate != null)
                {
                    SystemConfiguration systemConfiguration = new SystemConfiguration();
                    int nextCorrespondenceId =
                        Convert.ToInt32(systemConfiguration.GetNextItemValue("NextCorrespondenceID", siteID, true));
                    AddCorrespondanceNote(nextCorrespondenceId, "HealthStatement",
                                          subscriptionParameters.HealthStatementAcceptanceNote,
                                          (DateTime) subscriptionParameters.HealthStatementAcceptedDate, subscriptionParameters);
                }

            }

        }

        /// <summary>
        /// Returns the prepared note unchanged when it has text. Only a null or empty note falls
        /// back to the template.
        /// </summary>
        private string ReturnTermsAcceptanceNote(string statementName, string preparedNote, DateTime statementAcceptanceDate, SubscriptionParameters subscription)
        {
            string result = preparedNote;
            if (String.IsNullOrEmpty(preparedNote))
            {
                // The template receives five values in this order: statement name, acceptance date
                // formatted with DateTimeFormat, SubId, SubDescription and SiteId. subscription
                // and its SubscriptionDetails must be non-null on this path.
                var stringDate = statementAcceptanceDate.ToString(DateTimeFormat);
                result = string.Format(NotesTemplate, statementName, stringDate, subscription.SubscriptionDetails.SubId,
                                subscription.SubscriptionDetails.SubDescription, subscription.SiteId);
            }
            return result;
        }

        /// <summary>
        /// Creates a Note correspondence for the member recording which statement the user
        /// accepted. It validates the record first and only then adds it.
        /// </summary>
        private void AddCorrespondanceNote(int nextCorrespondenceId, string statementName, string preparedNote,
            DateTime statementAcceptanceDate, SubscriptionParameters subscription)
        {
            // The Correspondences helper is constructed with this data object rather than with a
            // fresh one.
            var correspondences = new Correspondences(this);
        
            // One timestamp is taken so RaisedDate and LastActionDate are exactly equal on the new
            // record.
            DateTime theDate = DateTime.Now;
        
            string noteDetails = ReturnTermsAcceptanceNote( 
                        statementName,
                        preparedNote,
                        statementAcceptanceDate,
                        subscription);
        
            // The same user id is used as both handler and raiser. The id comes from the counter
            // value drawn by the caller.
            var record = new CorrespondenceDetail()
            {
                HandlerUserID = subscription.UserId,
                MemberID = subscription.MemberId,
                RaisedByUserID = subscription.UserId,
                CorrespondenceType = MeldaRen.Core.Constants.CorrespondenceType.Note,
                Details = noteDetails
                 ,
                RaisedDate = theDate,
                LastActionDate = theDate,
                Priority = 2,
                Subject = string.Format("User accepted '{0}' for subscription '{1}' (Ref: {2})", statementName, subscription.SubscriptionDetails.SubId, subscription.SubscriptionRef),
                ID = nextCorrespondenceId
            };

            var checker = new CorrespondenceHelper();
            var validationResult = checker.ValidateCorrespondenceToAdd(record);
            // Any result other than Ok throws, with the failing property name as the message,
            // and no record is added.
            if (validationResult.Result != CorrespondenceHelper.ArgumentCheckResult.ValidationResult.Ok)
            {
                throw new ArgumentException(validationResult.PropertyName);
            }

            // The return value of AddWithReturnValue is ignored, so a failed add does not surface
            // to the caller.
            correspondences.AddWithReturnValue(record);  
        }


        #endregion

        #region ISubscriptionData Members

        // Get all the subscriptions for the member between the two dates. 
        public DataSet GetSubscriptionsForPlo(int memberId, DateTime dateFrom, DateTime dateTo, bool includeDetail,
                                              bool includePlo)
        {
            // Returns the whole DataSet from the procedure without inspecting it. The two flags
            // control which extra result sets the procedure includes.
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);
            SetInputParameter("@IncludeDetail", SqlDbType.Bit, includeDetail);
            SetInputParameter("@IncludePlo", SqlDbType.Bit, includePlo);

            var dataSet = ExecuteDataSet("GCUSP_GetMemberSubValidity");

            return dataSet;
        }

        /// <summary>
        /// Updates a subscription type group's descriptions, web comments and the two e-mail ids.
        /// </summary>
        public void UpdateSubsTypeGroup(string ID, string description, string secondLanguageDescription,
                                        string webComments, string webCommentsSecondLanguage,
                                        int? newMembershipDetailsEmailId,
                                        int? renewMembershipEmailId)
        {
            // Execute the stored procedure
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.NVarChar, ID);
            SetInputParameter("@Description", SqlDbType.NVarChar, description);
            SetInputParameter("@SecondLanguageDescription", SqlDbType.NVarChar, secondLanguageDescription);
            SetInputParameter("@WebComments", SqlDbType.NVarChar, webComments);
            SetInputParameter("@WebCommentsSecondLanguage", SqlDbType.NVarChar, webCommentsSecondLanguage);
            // A missing e-mail id is sent as DBNull rather than being left out. The procedure
            // therefore always receives both e-mail parameters, either as null or as a value.
            if (!newMembershipDetailsEmailId.HasValue)
            {
                SetInputParameter("@NewMembershipEmailId", SqlDbType.Int, DBNull.Value);
            }
            else
            {
                SetInputParameter("@NewMembershipEmailId", SqlDbType.Int, newMembershipDetailsEmailId);
            }
            if (!renewMembershipEmailId.HasValue)
            {
                SetInputParameter("@RenewMembershipEmailId", SqlDbType.Int, DBNull.Value);
            }
            else
            {
                SetInputParameter("@RenewMembershipEmailId", SqlDbType.Int, renewMembershipEmailId);
            }
            // Executed for its side effect only; the affected-row count is discarded.
            ExecuteNonQuery("GCUSP_UpdateSubscriptionTypeGroup");
        }



        #endregion

        /// <summary>
        /// Gives the first table of the result, or null when the procedure returns no tables.
        /// Callers must handle null as well as an empty table.
        /// </summary>
        public DataTable GetValidSubscriptionsByMemeberId(int memberId)
        {
            // Execute the stored procedure
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            var resultSet = ExecuteDataSet("GCUSP_MemberSubscriptionValidDates");

            return resultSet.Tables != null && resultSet.Tables.Count > 0 ? resultSet.Tables[0] : null;
        }

        /// <summary>
        /// subTypeIdsCsv is passed through as one comma-separated string. The procedure does the
        /// splitting, so no parsing or trimming happens here.
        /// </summary>
        public DataTable GetTimeBandsAssociateWithSubscriptions(string subTypeIdsCsv, DateTime dateFrom, DateTime dateTo)
        {
            ResetParameters();
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);
            SetInputParameter("@SubTypeIdList", SqlDbType.NVarChar, subTypeIdsCsv);

            var resultSet = ExecuteDataSet("GCUSP_GetSubscriptionTimeBands");

            // Same first-table-or-null rule as GetValidSubscriptionsByMemeberId.
            return resultSet.Tables != null && resultSet.Tables.Count > 0 ? resultSet.Tables[0] : null;
        }

        /// <summary>
        /// Saves the link between a subscription type and a group with its restriction indicator.
        /// </summary>
        public bool SaveSubscriptionTypeRestriction(SubscriptionTypeRestriction restriction)
        {
            // Execute the stored procedure
            ResetParameters();
            // Both ids are sent with an explicit size of 15 characters.
            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, restriction.SubTypeId);
            SetInputParameter("@SubscriptionTypeGroupId", SqlDbType.NVarChar, 15, restriction.SubscriptionTypeGroupId);
            SetInputParameter("@RestrictionInd", SqlDbType.Int, restriction.RestrictionInd);
            var writtenRows = ExecuteNonQuery("GCUSP_SaveSubscriptionTypeRestriction");
            // True only when the procedure reports at least one affected row. A zero count, for
            // example when nothing changed, gives false.
            return writtenRows > 0;
        }

        /// <summary>
        /// Returns an empty list rather than null when the table is null or has no rows.
        /// </summary>
        public List<SubscriptionTypeRestriction> GetSubscriptionTypeRestrictions(string subTypeId)
        {
            var list = new List<SubscriptionTypeRestriction>();
            ResetParameters();
            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, subTypeId);

            DataTable table = ExecuteDataTable("GCUSP_GetSubscriptionTypeRestrictions",
                                               CommandType.StoredProcedure);
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    var restriction = new SubscriptionTypeRestriction();
                    restriction.SubTypeId = Convert.ToString(row[SubTypeId]);
                    // The group id comes from the "GroupId" column, while SubTypeId and
                    // Description use the shared column-name members.
                    restriction.SubscriptionTypeGroupId = Convert.ToString(row["GroupId"]);
                    restriction.Description = Convert.ToString(row[Description]);
                    restriction.RestrictionInd = Convert.ToInt32(row["RestrictionInd"]);
                    list.Add(restriction);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns true when at least one restriction row was removed. A sub type with no
        /// restrictions gives false, even though nothing failed.
        /// </summary>
        public bool DeleteAllSubscriptionTypeRestrictions(string subTypeId)
        {
            // Execute the stored procedure
            ResetParameters();
            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, subTypeId);

            int writtenRows = ExecuteNonQuery("GCUSP_DeleteAllSubscriptionTypeRestrictions");
            return writtenRows > 0;
        }

        /// <summary>
        /// Predicts what each of the member's subscriptions would cost at the given collection
        /// date. ddOnly limits the prediction to direct-debit subscriptions.
        /// </summary>
        public List<SubscriptionRegularAmounts> GetSubscriptionRegularAmounts(int memberId, DateTime collectionDate,
                                                                              bool ddOnly)
        {
            ResetParameters();
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            SetInputParameter("@SubscriptionDate", SqlDbType.DateTime, collectionDate);
            SetInputParameter("@DdOnly", SqlDbType.Bit, ddOnly);

            DataTable table = ExecuteDataTable("GCUSP_PredictSubscriptionValue",
                                               CommandType.StoredProcedure);

            // The list is sized to the row count, and each row yields exactly one entry.
            var retVal = new List<SubscriptionRegularAmounts>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                // A null direct-debit price or invoice total counts as zero. For example, 12.50
                // and DBNull give DirectDebitPrice 12.50, InvoiceTotal 0 and Amount 12.50.
                decimal ddPrice = row["DirectDebitPrice"] == DBNull.Value
                                      ? Decimal.Zero
                                      : Convert.ToDecimal(row["DirectDebitPrice"]);
                decimal nonDdPrice = row["InvoiceTotal"] == DBNull.Value
                                         ? Decimal.Zero
                                         : Convert.ToDecimal(row["InvoiceTotal"]);
                // Description and SubTypeId are both filled from the "SubType" column.
                // CollectionDate echoes the requested date rather than a value from the row.
                retVal.Add(new SubscriptionRegularAmounts()
                               {
                                   ForMemberId = Convert.ToInt32(row[MemberId]),
                                   SubscriptionRef = Convert.ToInt32(row[SubscriptionRef]),
                                   Description = Convert.ToString(row["SubType"]),
                                   SubTypeId = Convert.ToString(row["SubType"]),
                                   CollectionDate = collectionDate,
                                   DirectDebitPrice = ddPrice,
                                   InvoiceTotal = nonDdPrice,
                                   Amount = ddPrice + nonDdPrice
                               });
            }
            return retVal;
        }

        /// <summary>
        /// Get the subscription regular amounts. This also returns the recently expired subscriptions
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="collectionDate"></param>
        /// <param name="ddOnly"></param>
        /// <returns></returns>
        public List<SubscriptionRegularAmounts> GetSubscriptionRegularAmountsWithExpiredSubs(int memberId, DateTime collectionDate,
                                                                              bool ddOnly)
        {
            // Same parameters and row mapping as GetSubscriptionRegularAmounts, but run against
            // the procedure variant that also returns recently expired subscriptions.
            ResetParameters();
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            SetInputParameter("@SubscriptionDate", SqlDbType.DateTime, collectionDate);
            SetInputParameter("@DdOnly", SqlDbType.Bit, ddOnly);

            DataTable table = ExecuteDataTable("GCUSP_PredictSubscriptionValueIncludeExpired",
                                               CommandType.StoredProcedure);

            var retVal = new List<SubscriptionRegularAmounts>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                // Null prices count as zero here too, and Amount is their sum.
                decimal ddPrice = row["DirectDebitPrice"] == DBNull.Value
                                      ? Decimal.Zero
                                      : Convert.ToDecimal(row["DirectDebitPrice"]);
                decimal nonDdPrice = row["InvoiceTotal"] == DBNull.Value
                                         ? Decimal.Zero
                                         : Convert.ToDecimal(row["InvoiceTotal"]);
                retVal.Add(new SubscriptionRegularAmounts()
                {
                    ForMemberId = Convert.ToInt32(row[MemberId]),
                    SubscriptionRef = Convert.ToInt32(row[SubscriptionRef]),
                    Description = Convert.ToString(row["SubType"]),
                    SubTypeId = Convert.ToString(row["SubType"]),
                    CollectionDate = collectionDate,
                    DirectDebitPrice = ddPrice,
                    InvoiceTotal = nonDdPrice,
                    Amount = ddPrice + nonDdPrice
                });
            }
            return retVal;
        }

        /// <summary>
        /// Shortcut for the direct-debit-only prediction. It delegates with ddOnly fixed to true,
        /// so expired subscriptions are not included.
        /// </summary>
        public List<SubscriptionRegularAmounts> GetSubscriptionRegularDdAmounts(int memberId, DateTime collectionDate)
        {
            const bool ddOnly = true;

            return GetSubscriptionRegularAmounts(memberId, collectionDate, ddOnly);
        }

        /// <summary>
        /// Returns the subscription type group ids linked to one sub type, one string per row in
        /// the procedure's order. No rows gives an empty list.
        /// </summary>
        public List<string> GetGroupIds(string subTypeId)
        {
            ResetParameters();
            SetInputParameter("@subTypeId", SqlDbType.NVarChar, subTypeId);

            DataTable table = ExecuteDataTable("GCUSP_GetSubTypesSubTypeGroupIds",
                                               CommandType.StoredProcedure);

            var retVal = new List<string>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                retVal.Add(Convert.ToString(row["SubscriptionTypeGroupID"]));
            }

            return retVal;
        }

        /// <summary>
        /// Delegates to MemberDocuments. It does not use this object's stored-procedure parameters.
        /// </summary>
        private List<MemberDocument> GetMemberDocumentsForSubscription(int subscriptionRef)
        {
            var memberDocHelper = new MemberDocuments();
            return memberDocHelper.GetMemberDocumentsBySubscription(subscriptionRef);
        }

        /// <summary>
        /// Sends the group ids to the procedure as one comma-joined string. For example, { "A", "B"
        /// } becomes "A,B".
        /// </summary>
        public string ValidateSubTypeGroupsAsString(string[] subTypeGroups, int maximum)
        {
            string foundSubTypeGroups = null;
            ResetParameters();
            string groups = String.Join(",", subTypeGroups);
            SetInputParameter("@SubTypeGroups", SqlDbType.VarChar, groups);
            // A maximum of 0 is replaced by 5 before it is sent. Any other value, including a
            // negative one, is passed through unchanged.
            SetInputParameter("@Max", SqlDbType.Int, maximum == 0 ? 5 : maximum);
            var reader = ExecuteStoredProc("GCUSP_ValidateSubTypeGroups");
            // Only the first row is read. The result is null when the procedure returns no rows,
            // and an empty string when SubTypeGroups is DBNull.
            if (reader.Read())
            {
                foundSubTypeGroups = Convert.ToString(reader["SubTypeGroups"]);
            }
            reader.Close();
            return foundSubTypeGroups;
        }

        /// <summary>
        /// Lists the price changes for a group and price level, one PriceChangeRow per reader row.
        /// Parameter names are given without the "@" prefix used by most other methods.
        /// </summary>
        public List<PriceChangeRow> GetFuturePriceChanges(string subTypeGroupId, string priceLevelId)
        {
            ResetParameters();
            SetInputParameter("subTypeGroupId", SqlDbType.NVarChar, subTypeGroupId);
            SetInputParameter("priceLevelId", SqlDbType.NVarChar, priceLevelId);

            var reader = ExecuteStoredProc("GCUSP_GetPriceChanges");
            var rowList = new List<PriceChangeRow>();
            while (reader.Read())
            {
                // Dates at or before VbNullDateTime become null, so only dates after it are kept
                // as real change dates.
                var priceChangeDate = Convert.ToDateTime(reader["PriceChangeDate"]);
                rowList.Add(new PriceChangeRow{
                    SubTypeId = Convert.ToString(reader["SubTypeID"]),
                    ProductId = Convert.ToString(reader["ProductID"]),
                    Price = Convert.ToDecimal(reader["MaxPrice"]),
                    PriceChange = Convert.ToDecimal(reader["PriceChange"]),
                    PriceChangeDate = priceChangeDate > VbNullDateTime ? priceChangeDate : default(DateTime?)
                });
            }
            reader.Close();
            return rowList;
        }

        /// <summary>
        /// Returns the member's corporate subscription types. Each type's id comes from the "Id"
        /// column and its description from the shared Description column.
        /// </summary>
        public List<SubscriptionType> GetCorporateMemberSubscriptions(int memberId)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            
            var reader = ExecuteStoredProc("GCUSP_GetCorporateMemberSubscriptions");
            var subscriptionTypes = new List<SubscriptionType>();
            while (reader.Read())
            {
                SubscriptionType sub = new SubscriptionType{
                                    SubTypeId = Convert.ToString(reader["Id"]),
                                    Description = Convert.ToString(reader[Description])
                };
                subscriptionTypes.Add(sub);
            }
            reader.Close();

            return subscriptionTypes;
        }

        /// <summary>
        /// Reads the add-on group ids configured for a subscription type group, one per reader row.
        /// </summary>
        internal List<string> GetAddOnSubsForGroup(string groupId)
        {
            ResetParameters();

            SetInputParameter("SubscriptionTypeGroupID",SqlDbType.NVarChar,groupId);

            var reader = ExecuteStoredProc("GCUSP_GetSubscriptionTypeGroupAddOns");
            var addOnGroups = new List<string>();
            while(reader.Read())
            {
                addOnGroups.Add(Convert.ToString(reader["AddOnSubscriptionTypeGroupID"]));
            }
            reader.Close();
            return addOnGroups;
        }

        /// <summary>
        /// Sends the add-on list as one comma-joined string, for example [ "X", "Y" ] becomes
        /// "X,Y".
        /// </summary>
        internal void SaveAddOnGroupsForGroup(string groupId, List<string> addOns)
        {
            ResetParameters();

            SetInputParameter("SubscriptionTypeGroupID",SqlDbType.NVarChar,groupId);
            // A null or empty list leaves AddOnGroupIDs unset, so the procedure runs with only the
            // group id.
            if(addOns != null && addOns.Count > 0)
            {
                SetInputParameter("AddOnGroupIDs",SqlDbType.NVarChar,string.Join(",",addOns.ToArray()));
            }

            // Run through the reader call for its side effect; the reader is closed right away
            // without reading any rows.
            SqlDataReader reader = ExecuteStoredProc("GCUSP_SetSubscriptionTypeGroupAddOns");
            reader.Close();

        }

        /// <summary>
        /// Loads the products priced within one subscription, with their original and adjusted
        /// prices and discount settings.
        /// </summary>
        public SubscriptionProducts GetSubscriptionProducts(int subRef)
        {
            ResetParameters();
            // The parameter name is the SubscriptionRef column-name member, not a literal string
            // as in the other methods.
            SetInputParameter(SubscriptionRef,SqlDbType.Int,subRef);


            var reader = ExecuteStoredProc("GCUSP_GetSubscriptionProducts");

            var returnValue = new SubscriptionProducts();
            while (reader.Read())
            {
                // The product id goes to the SubscriptionProductDetail constructor, and the
                // remaining values are set through the initializer. Every numeric column is
                // converted without a null check.
                returnValue.Add(new SubscriptionProductDetail(Convert.ToString(reader["ProductId"]))
                                    {
                                        AdjustedPrice = Convert.ToDecimal(reader["AdjustedProductPrice"]),
                                        AllocationTypeInd = Convert.ToInt32(reader["AllocationTypeInd"]),
                                        DiscountRoundTo = Convert.ToDecimal(reader["DiscountRoundTo"]),
                                        DiscountToApply = Convert.ToDecimal(reader["DiscountToApply"]),
                                        DiscountTypeInd = Convert.ToInt32(reader["DiscountTypeInd"]),
                                        OriginalProductPrice = Convert.ToDecimal(reader["OriginalProductPrice"])
                                    }
                    );
            }
            reader.Close();

            return returnValue;
        }

        /// <summary>
        /// Loads the fixed prices for one subscription's products.
        /// </summary>
        public FixedPriceSubscriptionProducts GetFixedPriceSubscriptionProducts(int subRef)
        {
            ResetParameters();
            SetInputParameter("SubRef", SqlDbType.Int, subRef);

            var reader = ExecuteStoredProc("GCUSP_GetFixedPriceSubscriptionProducts");
            var returnValue = new FixedPriceSubscriptionProducts();
            while (reader.Read())
            {
                returnValue.Add(
                    new FixedPriceSubscriptionProduct()
                        {
                            ProductID = Convert.ToString(reader["ProductID"]),
                            FixedPrice = Convert.ToDecimal(reader["FixedPrice"]),
                            SubscriptionRef = subRef
                        });
            }
            reader.Close();

            return returnValue;
        }

        /// <summary>
        /// Asks the procedure to delete one of the member's subscriptions. The outcome comes back
        /// through two channels: the ReturnValue and the errorMessage output parameter.
        /// </summary>
        internal ReturnValue DeleteSubscriptionForMember(int memberId, string userId, int pCId, string subscriptionRef, out string errorMessage)
        {
            // retResult starts at 1 and is passed by ref to ExecuteStoredProcWithErrorDetails,
            // which may change it. Its final value is not returned from here.
            int retResult = 1;
            ResetParameters();
            SetInputParameter("memberID", SqlDbType.Int, memberId);
            // subscriptionRef is sent as VarChar text, not as an Int.
            SetInputParameter("subscriptionRef", SqlDbType.VarChar, subscriptionRef);
            SetInputParameter("userId", SqlDbType.VarChar, userId);
            SetInputParameter("pCId", SqlDbType.Int, pCId);
            // The output parameter is registered before execution with a 255-character limit.
            var outputErrorMsg = SetOutputParameter("errorMessage", SqlDbType.VarChar, 255);

            var output = ExecuteStoredProcWithErrorDetails("GCUSP_DeleteSubscriptionForMember", ref retResult);
            // The message is read only after the procedure has run, because output parameter
            // values are filled in during execution.
            errorMessage = outputErrorMsg.Value.ToString(); // Return this as an out param
            return output;
        }
    }


}
