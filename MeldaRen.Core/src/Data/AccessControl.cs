/*
 * Maps access-control stored procedures to transport objects: questions and their buttons, swipe
 * events, mappings from external data to entry points, entry-point heartbeats, member overrides,
 * and time-limited barcodes. Each method that reaches the database works the same way on the
 * parameter state inherited from BaseDataObject: ResetParameters, then one SetInputParameter per
 * input, then a single ExecuteDataTable, ExecuteScalar or ExecuteNonQuery. List-valued columns
 * arrive as comma-separated text and are split into string lists on read, and lists are joined
 * with commas on write. Writes that return a row give the identifier from that row, or 0 when the
 * procedure does not return exactly one row. CreateBarcode and DecodeBarcode use no database and
 * round-trip a site, its entry points and a time window through a checksummed string.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.HelperClasses;

#endregion

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Implements IAccessControl over BaseDataObject, so every call shares one instance's parameter
    /// collection. Two calls on the same instance should therefore not overlap, because each call
    /// resets and refills that collection before running its procedure.
    /// </summary>
    public class AccessControl : BaseDataObject, IAccessControl
    {
        #region "Constructors"
        public AccessControl()
        {
        }

        /// <summary>
        /// Forwards the database name, server, credentials, security mode and application name
        /// unchanged to BaseDataObject.
        /// </summary>
        public AccessControl(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }
        #endregion

        #region "Questions"
        /// <summary>
        /// Returns one page of questions, with page number, size, sort column and direction passed
        /// straight to the procedure. GetQuestionsCount supplies the total a caller needs to work
        /// out the number of pages.
        /// </summary>
        public List<AccessControlQuestion> SearchQuestions(int pageNumber, int pageSize, int sortBy, int sortOrder)
        {
            ResetParameters();
            SetInputParameter("@PageNo", SqlDbType.Int, pageNumber);
            SetInputParameter("@PageSize", SqlDbType.Int, pageSize);
            SetInputParameter("@SortBy", SqlDbType.Int, sortBy);
            SetInputParameter("@SortOrder", SqlDbType.Int, sortOrder);

            var data = this.ExecuteDataTable("GCUSP_SearchAccessControlQuestions", CommandType.StoredProcedure);
            var Questions = new List<AccessControlQuestion>();

            foreach (DataRow row in data.Rows)
                Questions.Add(this.FillQuestion(row));

            return Questions;
        }

        /// <summary>
        /// Builds a question from one result row. It is shared by SearchQuestions and GetQuestion,
        /// so both return identically shaped objects.
        /// </summary>
        private AccessControlQuestion FillQuestion(DataRow row)
        {
            var Question = new AccessControlQuestion();
            Question.QuestionId = Convert.ToInt32(row["zIdentity"]);
            Question.EntryPointIds = Convert.ToString(row["EntryPoints"]);
            Question.SubTypeGroupIds = Convert.ToString(row["SubTypeGroups"]);
            Question.Priority = Convert.ToInt32(row["Priority"]);
            Question.Timeout = Convert.ToInt32(row["Timeout"]);
            Question.QuestionText = Convert.ToString(row["QuestionText"]);
            // Only an IsActive value of exactly 1 counts as enabled; 0 or any other number leaves
            // the question disabled.
            Question.Enabled = Convert.ToInt32(row["IsActive"]) == 1;

            // The group list is created only when the column has text, so an empty or null column
            // leaves SubTypeGroups unassigned rather than an empty list. A trailing ", " is cut
            // off first, so "3, 7, " becomes "3, 7", splits into "3" and " 7", and is trimmed to
            // ["3", "7"]. The trimmed string is also written back to SubTypeGroupIds.
            if (!string.IsNullOrEmpty(Question.SubTypeGroupIds))
            {
                if (Question.SubTypeGroupIds.EndsWith(", "))
                    Question.SubTypeGroupIds = Question.SubTypeGroupIds.Remove(Question.SubTypeGroupIds.Length - 2);

                Question.SubTypeGroups = new List<string>();
                string[] items = Question.SubTypeGroupIds.Split(',');
                foreach (string item in items)
                    Question.SubTypeGroups.Add(item.Trim());
            }

            // Same parsing as the group list: "A, B, " becomes EntryPointIds "A, B" and
            // EntryPoints ["A", "B"]. An empty column leaves EntryPoints unassigned.
            if (!string.IsNullOrEmpty(Question.EntryPointIds))
            {
                if (Question.EntryPointIds.EndsWith(", "))
                    Question.EntryPointIds = Question.EntryPointIds.Remove(Question.EntryPointIds.Length - 2);

                Question.EntryPoints = new List<string>();
                string[] items = Question.EntryPointIds.Split(',');
                foreach (string item in items)
                    Question.EntryPoints.Add(item.Trim());
            }

            return Question;
        }

        /// <summary>
        /// Runs with no inputs, so the count is not narrowed by any filter.
        /// </summary>
        public int GetQuestionsCount()
        {
            ResetParameters();

            var count = Convert.ToInt32(this.ExecuteScalar("GCUSP_SearchAccessControlQuestionsCount"));
            return count;
        }

        public AccessControlQuestion GetQuestion(int questionId)
        {
            ResetParameters();
            SetInputParameter("@QuestionID", SqlDbType.Int, questionId);

            var data = this.ExecuteDataTable("GCUSP_SearchAccessControlQuestions", CommandType.StoredProcedure);

            if (data != null && data.Rows.Count > 0)
                return this.FillQuestion(data.Rows[0]);
            else
                return null;
        }

        /// <summary>
        /// Saves a question and returns the QuestionID from the procedure's single result row, or 0
        /// when the row count is anything other than one.
        /// </summary>
        public int UpdateQuestion(AccessControlQuestion question)
        {
            ResetParameters();
            SetInputParameter("@QuestionID", SqlDbType.Int, question.QuestionId);
            SetInputParameter("@QuestionText", SqlDbType.NVarChar, 1024, question.QuestionText);
            SetInputParameter("@Priority", SqlDbType.Int, question.Priority);
            SetInputParameter("@Timeout", SqlDbType.Int, question.Timeout);
            // Lists are joined with a bare comma, for example ["1", "2"] becomes "1,2". A null
            // list is sent as an empty string rather than a database null. FillQuestion trims
            // items on read, so the missing space does not matter.
            SetInputParameter("@EntryPoints", SqlDbType.NVarChar, question.EntryPoints != null ? String.Join(",", question.EntryPoints.ToArray()) : "");
            SetInputParameter("@SubTypes", SqlDbType.NVarChar, question.SubTypeGroups != null ? String.Join(",", question.SubTypeGroups.ToArray()) : "");
            SetInputParameter("@IsActive", SqlDbType.Bit, question.Enabled ? 1 : 0);

            DataTable dt = this.ExecuteDataTable("GCUSP_UpdateQuestion", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0]["QuestionID"]);
            else
                return 0;
        }

        /// <summary>
        /// Changes only the active flag of one question, sent as 1 or 0.
        /// </summary>
        public void UpdateQuestionStatus(int questionId, bool enabled)
        {
            ResetParameters();
            SetInputParameter("@QuestionID", SqlDbType.Int, questionId);
            SetInputParameter("@IsActive", SqlDbType.Bit, enabled ? 1 : 0);

            ExecuteNonQuery("GCUSP_UpdateQuestionStatus");
        }

        /// <summary>
        /// Saves a button. Both entry points and products are joined with commas, and null lists
        /// become empty strings. It returns ButtonID from a single result row, or 0 otherwise.
        /// </summary>
        public int UpdateButton(AccessControlButton button)
        {
            ResetParameters();
            SetInputParameter("@ButtonID", SqlDbType.Int, button.ButtonId);
            SetInputParameter("@QuestionID", SqlDbType.Int, button.QuestionId);
            SetInputParameter("@ButtonText", SqlDbType.NVarChar, 255, button.ButtonText);
            SetInputParameter("@EntryPoints", SqlDbType.NVarChar, button.EntryPoints != null ? String.Join(",", button.EntryPoints.ToArray()) : "");
            SetInputParameter("@Products", SqlDbType.NVarChar, button.Products != null ? String.Join(",", button.Products.ToArray()) : "");
            SetInputParameter("@IsActive", SqlDbType.Bit, button.Enabled ? 1 : 0);

            DataTable dt = this.ExecuteDataTable("GCUSP_UpdateQuestionButton", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0]["ButtonID"]);
            else
                return 0;
        }

        /// <summary>
        /// Changes only the active flag of one button.
        /// </summary>
        public void UpdateButtonStatus(int buttonId, bool enabled)
        {
            ResetParameters();
            SetInputParameter("@ButtonID", SqlDbType.Int, buttonId);
            SetInputParameter("@IsActive", SqlDbType.Bit, enabled ? 1 : 0);

            ExecuteNonQuery("GCUSP_UpdateQuestionButtonStatus");
        }

        public List<AccessControlButton> GetButtons(int questionId)
        {
            // Passes 0 as the button ID, which the overload below leaves out of the call, so every
            // button for the question is returned.
            return GetButtons(questionId, 0);
        }

        public List<AccessControlButton> GetButtons(int questionId, int buttonId)
        {
            ResetParameters();
            // A question or button ID of zero or below is not sent at all, rather than being sent
            // as that value. Passing 0 for both therefore calls the procedure with no filters.
            if (questionId > 0)
                SetInputParameter("@QuestionID", SqlDbType.Int, questionId);
            if (buttonId > 0)
                SetInputParameter("@ButtonID", SqlDbType.Int, buttonId);

            var table = this.ExecuteDataTable("GCUSP_GetAccessControlQuestionsButtons", CommandType.StoredProcedure);

            var buttons = new List<AccessControlButton>();
            foreach (DataRow row in table.Rows)
            {
                var button = new AccessControlButton();

                button.ButtonId = Convert.ToInt32(row["zIdentity"]);
                button.ButtonText = Convert.ToString(row["ButtonText"]);
                // As with questions, only an IsActive value of 1 counts as enabled.
                button.Enabled = Convert.ToInt32(row["IsActive"]) == 1;

                // Unlike FillQuestion, this drops empty items instead of stripping a trailing ",
                // ". For example, "A, ,B," yields ["A", "B"]. An empty column leaves EntryPoints
                // unassigned.
                string entryPointIds = Convert.ToString(row["EntryPoints"]);
                if (!String.IsNullOrEmpty(entryPointIds))
                {
                    button.EntryPoints = new List<string>();
                    string[] items = entryPointIds.Split(',');
                    foreach (string i in items)
                        if (!String.IsNullOrEmpty(i.Trim()))
                            button.EntryPoints.Add(i.Trim());
                }

                // The local variable is reused for the Products column, which is parsed with the
                // same rules into button.Products.
                entryPointIds = Convert.ToString(row["Products"]);
                if (!String.IsNullOrEmpty(entryPointIds))
                {
                    button.Products = new List<string>();
                    string[] items = entryPointIds.Split(',');
                    foreach (string i in items)
                        if (!String.IsNullOrEmpty(i.Trim()))
                            button.Products.Add(i.Trim());
                }

                buttons.Add(button);
            }

            return buttons;
        }

        public void DeleteQuestion(int questionId)
        {
            ResetParameters();
            SetInputParameter("@Question_zIdentity", SqlDbType.Int, questionId);
            ExecuteNonQuery("GCUSP_DeleteAccessControlQuestion");
        }

        /// <summary>
        /// Deletes a single button by identity.
        /// </summary>
        public void DeleteQuestionButton(int buttonId)
        {
            ResetParameters();
            SetInputParameter("@Button_zIdentity", SqlDbType.Int, buttonId);
            ExecuteNonQuery("GCUSP_DeleteAccessControlQuestionButton");
        }

        /// <summary>
        /// Deletes a button and returns the scalar the procedure yields, converted to int. A null
        /// scalar converts to 0.
        /// </summary>
        public int DeleteQuestionButtonReturnQuestionID(int buttonId)
        {
            ResetParameters();
            SetInputParameter("@Button_zIdentity", SqlDbType.Int, buttonId);
            return Convert.ToInt32(ExecuteScalar("GCUSP_DeleteAccessControlQuestionButtonReturnQuestionID"));
        }

        /// <summary>
        /// Deletes a button action by its identity.
        /// </summary>
        public void DeleteQuestionButtonAction(int actionId)
        {
            ResetParameters();
            SetInputParameter("@Action_zIdentity", SqlDbType.Int, actionId);
            ExecuteNonQuery("GCUSP_DeleteAccessControlQuestionButtonAction");
        }
        #endregion

        /// <summary>
        /// Looks up the owning question of a button. As with the delete above, a null scalar
        /// converts to 0.
        /// </summary>
        public int GetAccessControlQuestionIDfromButtonID(int buttonId)
        {
            ResetParameters();
            SetInputParameter("@Button_zIdentity", SqlDbType.Int, buttonId);
            return Convert.ToInt32(ExecuteScalar("GCUSP_GetAccessControlQuestionIDfromButtonID"));
        }

        /// <summary>
        /// Returns products as ID and Description string pairs in the order the procedure returns
        /// its rows.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAllProducts()
        {
            ResetParameters();
            var table = this.ExecuteDataTable("GCUSP_GetAllProductsForButtons", CommandType.StoredProcedure);
            var output = new List<KeyValuePair<string, string>>();
            foreach (DataRow row in table.Rows)
            {
                KeyValuePair<string, string> item = new KeyValuePair<string, string>(Convert.ToString(row["ID"]), Convert.ToString(row["Description"]));
                output.Add(item);
            }
            return output;
        }

        #region "Events"
        /// <summary>
        /// Records one swipe. Text inputs are sized at 255 for the swipe, 1024 for the response, 15
        /// for the entry point and 25 for each non-member name part. It returns EventID from a
        /// single result row, or 0 otherwise.
        /// </summary>
        public int WriteEvent(AccessControlEvent eventData)
        {
            ResetParameters();
            SetInputParameter("@Swipe", SqlDbType.NVarChar, 255, eventData.Swipe);
            SetInputParameter("@MemberId", SqlDbType.Int, eventData.MemberId);
            SetInputParameter("@AllowEntry", SqlDbType.Bit, eventData.AllowEntry ? 1 : 0);
            SetInputParameter("@SwipeDate", SqlDbType.DateTime, eventData.SwipeDate);
            SetInputParameter("@Response", SqlDbType.NVarChar, 1024, eventData.Response);
            SetInputParameter("@EntryPoint", SqlDbType.NVarChar, 15, eventData.EntryPointId);
            SetInputParameter("@NonMemberFirstNames", SqlDbType.NVarChar, 25, eventData.NonMemberFirstNames);
            SetInputParameter("@NonMemberLastName", SqlDbType.NVarChar, 25, eventData.NonMemberLastName);
            SetInputParameter("@TypeInd", SqlDbType.Int, eventData.TypeInd);
            DataTable dt = this.ExecuteDataTable("GCUSP_WriteAccessControlEvent", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0]["EventID"]);
            else
                return 0;
        }

        /// <summary>
        /// Returns 0 unless the procedure returns exactly one row. A table with several rows also
        /// yields 0.
        /// </summary>
        public int GetLatestEventId()
        {
            ResetParameters();
            DataTable dt = this.ExecuteDataTable("GCUSP_GetAccessControlLatestEvent", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0]["EventId"]);
            else
                return 0;
        }

        public List<AccessControlEvent> GetEvents(int id)
        {
            // Passes a null site ID, so the @SiteId parameter is still added, with a null value.
            return GetEvents(id, null);
        }

        public List<AccessControlEvent> GetEvents(int id, string siteId)
        {
            ResetParameters();
            SetInputParameter("@EventId", SqlDbType.Int, id);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetAccessControlEvents", CommandType.StoredProcedure);

            List<AccessControlEvent> list = new List<AccessControlEvent>();
            foreach (DataRow row in dt.Rows)
            {
                // A null MemberId becomes 0 and a null SwipeDate stays null. The other columns are
                // converted directly, and AllowEntry is true only when the value is 1.
                var item = new AccessControlEvent()
                {
                    EventId = Convert.ToInt32(row["zIdentity"]),
                    MemberId = row.IsNull("MemberId") ? 0 : Convert.ToInt32(row["MemberId"]),
                    Swipe = Convert.ToString(row["Swipe"]),
                    Response = Convert.ToString(row["Response"]),
                    EntryPointId = Convert.ToString(row["EntryPointID"]),
                    AllowEntry = Convert.ToInt32(row["AllowEntry"]) == 1,
                    SwipeDate = row["SwipeDate"] == DBNull.Value ? null : (DateTime?)Convert.ToDateTime(row["SwipeDate"]),
                    MemberName = Convert.ToString(row["MemberName"]),
                    SiteName = Convert.ToString(row["Site"]),
                    EntryPointDescription = Convert.ToString(row["EntryPointDescription"]),
                    TypeInd = Convert.ToInt32(row["TypeInd"]),
                    FirstNames = Convert.ToString(row["FirstNames"]),
                    LastName = Convert.ToString(row["LastName"]),
                    Title = Convert.ToString(row["Title"])
                };
                list.Add(item);
            }

            return list;
        }
        #endregion

        #region "External Data Entry Points"

        /// <summary>
        /// Total count of mappings with no filter, used together with the paged search below.
        /// </summary>
        public int GetExternalDataEntryPointsCount()
        {
            ResetParameters();
            var count = Convert.ToInt32(this.ExecuteScalar("GCUSP_SearchAccessControlExternalDataEntryPointsCount"));
            return count;
        }

        /// <summary>
        /// The list is created before the parameters are reset. This has no effect on the call,
        /// since the list does not depend on them.
        /// </summary>
        public List<AccessControlExternalDataEntryPoint> SearchExternalDataEntryPoints(int pageNumber, int pageSize, int sortBy, int sortOrder)
        {
            var list = new List<AccessControlExternalDataEntryPoint>();
            ResetParameters();
            SetInputParameter("@PageNo", SqlDbType.Int, pageNumber);
            SetInputParameter("@PageSize", SqlDbType.Int, pageSize);
            SetInputParameter("@SortBy", SqlDbType.Int, sortBy);
            SetInputParameter("@SortOrder", SqlDbType.Int, sortOrder);
            DataTable dt = this.ExecuteDataTable("GCUSP_SearchAccessControlExternalDataEntryPoints", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                var entryPoint = new AccessControlExternalDataEntryPoint();
                entryPoint.Id = Convert.ToInt32(row["zIdentity"]);
                entryPoint.OriginatingApp = Convert.ToString(row["OriginatingApp"]);
                entryPoint.ExternalId = Convert.ToString(row["ExternalId"]);

                // The ID text is split on commas without trimming, so "A, B" yields "A" and " B".
                // An empty column leaves EntryPointIds unassigned.
                string ids = Convert.ToString(row["EntryPointIDs"]);
                if (!string.IsNullOrEmpty(ids))
                {
                    entryPoint.EntryPointIds = ids.Split(',');
                }

                list.Add(entryPoint);
            }

            return list;
        }

        public AccessControlExternalDataEntryPoint GetExternalDataEntryPoint(int ID)
        {
            // Converts the number to text and delegates, so both overloads run the same query.
            return GetExternalDataEntryPoint(ID.ToString());
        }

        public AccessControlExternalDataEntryPoint GetExternalDataEntryPoint(string ID)
        {

            ResetParameters();
            SetInputParameter("@ID", SqlDbType.Int, ID);
            DataTable dt = this.ExecuteDataTable("GCUSP_SearchAccessControlExternalDataEntryPoints", CommandType.StoredProcedure);

            if (dt != null && dt.Rows.Count > 0)
            {
                var entryPoint = new AccessControlExternalDataEntryPoint();
                entryPoint.Id = Convert.ToInt32(dt.Rows[0]["zIdentity"]);
                entryPoint.OriginatingApp = Convert.ToString(dt.Rows[0]["OriginatingApp"]);
                entryPoint.ExternalId = Convert.ToString(dt.Rows[0]["ExternalId"]);

                // Splits on commas without trimming, the same as the search method.
                string ids = Convert.ToString(dt.Rows[0]["EntryPointIDs"]);
                if (!string.IsNullOrEmpty(ids))
                {
                    entryPoint.EntryPointIds = ids.Split(',');
                }

                return entryPoint;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves a mapping and returns the ID from a single result row, or 0 otherwise. The origin
        /// is limited to 50 characters and the external ID to 255.
        /// </summary>
        public int UpdateExternalDataEntryPoint(AccessControlExternalDataEntryPoint entryPoint)
        {
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.Int, entryPoint.Id);
            SetInputParameter("@OriginatingApp", SqlDbType.NVarChar, 50, entryPoint.OriginatingApp);
            SetInputParameter("@ExternalID", SqlDbType.NVarChar, 255, entryPoint.ExternalId);
            // A null array is sent as an empty string. Otherwise items are joined with a bare
            // comma, which matches the untrimmed split used on read.
            SetInputParameter("@EntryPoints", SqlDbType.NVarChar, entryPoint.EntryPointIds != null ? string.Join(",", entryPoint.EntryPointIds) : "");
            DataTable dt = this.ExecuteDataTable("GCUSP_UpdateExternalDataEntryPoint", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
                return Convert.ToInt32(dt.Rows[0]["ID"]);
            else
                return 0;
        }

        /// <summary>
        /// Deletes a mapping by its ID.
        /// </summary>
        public void DeleteExternalDataEntryPoint(int Id)
        {
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.Int, Id);
            ExecuteNonQuery("GCUSP_DeleteExternalDataEntryPoint");
        }

        #endregion

        /// <summary>
        /// Looks up entry points by origin and external ID. It returns the raw comma-separated
        /// EntryPointIDs text from the first row, unsplit, or null when nothing matches.
        /// </summary>
        public string GetExternalDataEntryPoint(string originatingApp, string integrationID)
        {
            ResetParameters();
            SetInputParameter("@OriginatingApp", SqlDbType.NVarChar, 50, originatingApp);
            SetInputParameter("@ExternalID", SqlDbType.NVarChar, 255, integrationID);
            var data = this.ExecuteDataTable("GCUSP_GetAccessControlExternalDataEntryPoint", CommandType.StoredProcedure);
            if (data != null && data.Rows.Count > 0)
            {
                return Convert.ToString(data.Rows[0]["EntryPointIDs"]);
            }
            else
            {
                return null;
            }
        }

        #region "Heartbeats"
        public List<AccessControlHeartbeat> GetHeartbeats()
        {
            // Passes a null site ID, so the parameter is sent with a null value.
            return GetHeartbeats(null);
        }

        public List<AccessControlHeartbeat> GetHeartbeats(string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetAccessControlHeartbeats", CommandType.StoredProcedure);
            List<AccessControlHeartbeat> list = new List<AccessControlHeartbeat>();
            foreach (DataRow row in dt.Rows)
            {
                // A null LastContact becomes a null date instead of throwing.
                var item = new AccessControlHeartbeat()
                {
                    EntryPointId = Convert.ToString(row["EntryPointID"]),
                    Description = Convert.ToString(row["Description"]),
                    LastContactDate = row["LastContact"] == DBNull.Value ? null : (DateTime?)Convert.ToDateTime(row["LastContact"])
                };

                list.Add(item);
            }

            return list;
        }
        #endregion

        #region "Heartbeats"

        /// <summary>
        /// Stores the last-contact time for one entry point, whose ID is limited to 15 characters.
        /// </summary>
        public void WriteHeartbeat(string entryPointId, DateTime lastContactDate)
        {
            ResetParameters();
            SetInputParameter("@EntryPointID", SqlDbType.NVarChar, 15, entryPointId);
            SetInputParameter("@LastContact", SqlDbType.DateTime, lastContactDate);
            ExecuteNonQuery("GCUSP_WriteAccessControlHeartbeat");
        }
        #endregion

        #region "Overrides"
        /// <summary>
        /// Returns an override only when exactly one row comes back. MemberId is copied from the
        /// argument, not read from the row.
        /// </summary>
        public AccessControlOverride GetOverride(int memberId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetAccessControlOverride", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
            {
                var ov = new AccessControlOverride()
                {
                    MemberId = memberId,
                    UserId = Convert.ToString(dt.Rows[0]["UserID"]),
                    OverrideDate = Convert.ToDateTime(dt.Rows[0]["OverrideDate"])
                };
                return ov;
            }
            else
                return null;
        }

        /// <summary>
        /// Stores the member, date and user ID; the user ID is limited to 15 characters.
        /// </summary>
        public void WriteOverride(AccessControlOverride or)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, or.MemberId);
            SetInputParameter("@OverrideDate", SqlDbType.DateTime, or.OverrideDate);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, or.UserId);
            ExecuteNonQuery("GCUSP_WriteAccessControlOverride");
        }

        /// <summary>
        /// Passes a member and a number of days, and returns the Count column of a single result
        /// row, or 0 otherwise.
        /// </summary>
        public int GetOverrideCount(int memberId, int numDays)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@Days", SqlDbType.Int, numDays);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetAccessControlOverrideCount", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
            {
                return Convert.ToInt32(dt.Rows[0]["Count"]);
            }
            else
                return 0;
        }

        /// <summary>
        /// Returns the OverrideDate of the first row when any rows come back, even if there are
        /// several, and null when there are none.
        /// </summary>
        public DateTime? IsOverriden(int memberId, DateTime when)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@Date", SqlDbType.DateTime, when);
            DataTable dt = this.ExecuteDataTable("GCUSP_AccessControlOverriden", CommandType.StoredProcedure);
            if (dt.Rows.Count > 0)
                return Convert.ToDateTime(dt.Rows[0]["OverrideDate"]);
            else
                return null;
        }
        #endregion

        #region Barcodes
        /// <summary>
        /// The nullable member ID is passed as is, and the string inputs carry no size limit. It
        /// returns the Count column from a single result row, or 0 otherwise.
        /// </summary>
        public int InsertExternalData(string originatingApp, int? memberId, string accessID, string integrationID, DateTime dateTimeFrom, DateTime dateTimeTo, int noOfSwipes)
        {
            ResetParameters();
            SetInputParameter("@OriginatingAppID", SqlDbType.NVarChar, originatingApp);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@CardID", SqlDbType.NVarChar, accessID);
            SetInputParameter("@ExternalDataID", SqlDbType.NVarChar, integrationID);
            SetInputParameter("@DateTimeFrom", SqlDbType.DateTime, dateTimeFrom);
            SetInputParameter("@DateTimeTo", SqlDbType.DateTime, dateTimeTo);
            SetInputParameter("@NoOfSwipes", SqlDbType.Int, noOfSwipes);
            DataTable dt = this.ExecuteDataTable("GCUSP_AccessControlInsertExternalData", CommandType.StoredProcedure);
            if (dt.Rows.Count == 1)
            {
                return Convert.ToInt32(dt.Rows[0]["Count"]);
            }
            else
                return 0;

        }

        /// <summary>
        /// Builds "site::ep1!ep2::fromMinutes::toMinutes" and appends a checksum with the "++"
        /// separator. For example, site "S1", entry points ["A", "B"], from one day and to two days
        /// after the base date give "S1::A!B::1440::2880" before the checksum. The site and entry
        /// point IDs must not contain "::", and entry points must not contain "!", or DecodeBarcode
        /// will split them differently.
        /// </summary>
        public string CreateBarcode(AccessControlBarcodeParameters parameters)
        {
            string barcode;
            double timeFrom, timeTo;
            DateTime baseDate = new DateTime(2000, 1, 1);

            // TotalMinutes is a double, so seconds become a fraction, for example 90 seconds is
            // "1.5". The number is formatted with the current culture, and DecodeBarcode parses it
            // with the current culture too.
            timeFrom = parameters.DateFrom.Subtract(baseDate).TotalMinutes;
            timeTo = parameters.DateTo.Subtract(baseDate).TotalMinutes;
            barcode = parameters.SiteId + "::" + string.Join("!", parameters.EntryPointIds.ToArray()) + "::" + timeFrom.ToString() + "::" + timeTo.ToString();
            barcode = ChecksumGenerator.AppendChecksum(barcode, "++");

            return barcode;
        }

        /// <summary>
        /// Reverses CreateBarcode and reports the outcome in Result rather than throwing.
        /// InvalidChecksum and InvalidFormat return early with the other fields unset.
        /// </summary>
        public AccessControlBarcodeParameters DecodeBarcode(string barcode)
        {
            var output = new AccessControlBarcodeParameters();
            try
            {
                // The checksum is validated on the whole string before anything is parsed, so a
                // tampered or truncated barcode never reaches the split.
                if (!ChecksumGenerator.Validate(barcode, "++"))
                {
                    output.Result = AccessControlBarcodeParametersResult.InvalidChecksum;
                    return output;
                }

                string checksum;
                string s = MeldaRen.Core.HelperClasses.ChecksumGenerator.RemoveChecksum(barcode, out checksum, "++");
                // Exactly four "::" parts are required. An empty part still counts, so
                // "S1::::0::60" passes this check with an empty entry-point part.
                string[] parameter = s.Split(new string[] { "::" }, StringSplitOptions.None);

                if (parameter.Length != 4)
                {
                    output.Result = AccessControlBarcodeParametersResult.InvalidFormat;
                    return output;
                }

                output.SiteId = parameter[0];
                // An empty part yields a list holding one empty string, not an empty list.
                output.EntryPointIds = new List<string>(parameter[1].Split('!'));

                DateTime baseDate = new DateTime(2000, 1, 1);
                // Minutes are added back to the same base date used by CreateBarcode. For example,
                // "1440" gives one day after it.
                output.DateFrom = baseDate.AddMinutes(Convert.ToDouble(parameter[2]));
                output.DateTo = baseDate.AddMinutes(Convert.ToDouble(parameter[3]));

                output.Result = AccessControlBarcodeParametersResult.Valid;

            }
            catch (Exception ex)
            {
                // Any failure, such as a non-numeric minutes part or a null barcode, is logged
                // with the barcode text and reported as UnknownError.
                AppException.LogError(string.Format("Error in DecodeBarcode {0}", barcode), ex);
                output.Result = AccessControlBarcodeParametersResult.UnknownError;
            }

            return output;
        }
        #endregion
    }
}
