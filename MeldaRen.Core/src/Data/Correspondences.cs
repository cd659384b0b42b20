/*
 * Reads and writes member correspondence records and the tree of correspondence categories through
 * stored procedures, using the connection and parameter helpers inherited from BaseDataObject.
 * Each public operation clears the shared parameter list, sets the inputs it needs, runs one
 * procedure and maps the returned rows into transport objects. Column names are kept as constants
 * and are reused as parameter names when writing. Correspondence reads can return one row per
 * category, so rows for the same ID are merged into one object whose CategoryIds holds every
 * category seen. The category tree is built in memory from two flat lists, linking groups by
 * ParentGroupID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
 

namespace MeldaRen.Core.Data
{
  /// <summary>
  /// The string constants are result-set column names. Most of them are also passed as
  /// stored-procedure parameter names, so renaming one changes both the read mapping and the write
  /// parameters.
  /// </summary>
  public class Correspondences : BaseObjects.BaseDataObject, ICorrespondencesData
  {
      public const string ActivateDate = "ActivateDate";
      public const string Conclusion = "Conclusion";
      public const string Details = "Details";
      public const string FileName = "FileName";
      public const string HandlerUserID = "HandlerUserID";
      public const string HandlerUserName = "HandlerUserName";
      public const string ID = "ID";
      public const string LastActionDate = "LastActionDate";
      public const string MemberID = "MemberID";
      public const string Priority = "Priority";
      public const string RaisedByUserID = "RaisedByUserID";
      public const string RaisedByUserName = "RaisedByUserName";
      public const string RaisedDate = "RaisedDate";
      public const string ReminderDate = "ReminderDate";
      public const string Subject = "Subject";
      public const string TerminateDate = "TerminateDate";
      public const string Type = "Type";
      public const string NextActionDate = "NextActionDate";
      public const string CorrespondenceCategoryId = "CorrespondenceCategoryId";
      public const string Cost = "Cost";
      public const string BookingID = "BookingID";
      public const string BookingRef = "BookingRef";
      public const string Description = "Description";
      public const string SiteID = "SiteID";
      public const string StartDateTime = "StartDateTime";
      public const string LastActionUserId = "LastActionUserId";
      public const string LastActionUserName = "LastActionUserName";

      /// <summary>
      /// The constructors only pass their arguments to BaseDataObject. The overload taking another
      /// data object reuses that object's connection.
      /// </summary>
      public Correspondences()
      {
      }

      public Correspondences(string connectionString)
          : base(connectionString)
      {
      }

      public Correspondences(BaseObjects.BaseDataObject shareConnectionWithObject)
          : base(shareConnectionWithObject)
      {
      }
      
      public Correspondences(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
          : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
      {
      }

      /// <summary>
      /// Use the more overriden function that takes CorrespondenceRequest ats its argument
      /// </summary>
      [Obsolete("Please use GetMemberCorrespondence(CorrespondenceRequest requestDetails) instead.")]
      public List<Transport.CorrespondenceDetails> GetMemberCorrespondence(int memberID)
      {
          // Each row becomes an older-style CorrespondenceDetails through ReadDataReader. This
          // result has no user names and no categories.
          var result = new List<Transport.CorrespondenceDetails>();

          // The parameter list is shared state on the base object, so it is cleared before use to
          // drop inputs left from an earlier call.
          ResetParameters();

          SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberID);

          SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberCorrespondence");

          while (dr.Read())
          {
              result.Add(ReadDataReader(dr));
          }

          dr.Close();

          return result;
      }

      /// <summary>
      /// Returns one correspondence, built from every row the by-id procedure returns. If there are
      /// no rows it closes the reader and throws, so callers never receive null for a missing
      /// record.
      /// </summary>
      public CorrespondenceDetail GetCorrespondence(int correspondenceId)
      {
          CorrespondenceDetail returnObj = null;
          ResetParameters();
          SetInputParameter("@CorrespondenceId", System.Data.SqlDbType.Int, correspondenceId);
          SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberCorrespondenceById");
          // HasRows is checked before reading so the "no such item" case can be told apart from an
          // empty category list.
          if (dataReader.HasRows)
          {
              // Scalar fields come from the first row. Each further row, such as one per category,
              // adds its category id to CategoryIds.
              while (dataReader.Read())
              {
                  var rowObj = this.ReadDataReaderForDetail(dataReader);
                  // Example: rows (ID 12, category 3) and (ID 12, category 8) give one object from
                  // the first row with CategoryIds ["3","8"]. Later rows contribute only their
                  // category.
                  if (returnObj == null) returnObj = rowObj;
                  else returnObj.CategoryIds = returnObj.CategoryIds.Concat(rowObj.CategoryIds).ToArray();
              }
          }
          else
          {
              // The reader is closed before throwing so the shared connection is not left with an
              // open reader.
              dataReader.Close();
              throw new Exception("The item of correspondence may have been updated or removed.  Please close this message and the correspondence items will be refreshed");
          }
          dataReader.Close();
          return returnObj;
      }

      /// <summary>
      /// Get matched member correspondence data.
      /// It will return a paginated list of results.
      /// </summary>
      /// <returns>List of Correspondence Details</returns>
      public List<CorrespondenceDetail> GetMemberCorrespondence(CorrespondenceRequest requestDetails, int rowCount)
      {
          // Builds the filter inputs as comma-separated strings. For example, MemberIDs {4, 9}
          // become "4,9", and types whose enum values are 1 and 3 become "1,3".
          var returnValue = new List<CorrespondenceDetail>();
          var memberIdList = requestDetails.MemberIDs.Select(a => a.ToString()).ToArray();
          string correspondenceTypeCollection = string.Empty;

          // A null or empty type list leaves the parameter as an empty string instead of skipping
          // it, so the procedure always receives @CorrespondenceTypes.
          if (requestDetails.CorrespondenceTypes != null && requestDetails.CorrespondenceTypes.Count() > 0)
          {
              var correspondenceTypes = requestDetails.CorrespondenceTypes.Select(val => ((int)val).ToString()).ToArray();
              correspondenceTypeCollection = string.Join(",", correspondenceTypes);
          }

          ResetParameters();
          SetInputParameter("@MemberIDs", SqlDbType.VarChar, string.Join(",", memberIdList));
          SetInputParameter("@CorrespondenceTypes", SqlDbType.VarChar, correspondenceTypeCollection);
          SetInputParameter("@FieldNameToSearch", SqlDbType.Int, (int)requestDetails.FieldToSearch);
          // StartDate and EndDate are added only when set. Without them the procedure receives no
          // date bound.
          if (requestDetails.StartDate.HasValue) SetInputParameter("@StartDate", SqlDbType.DateTime, requestDetails.StartDate.Value);
          if (requestDetails.EndDate.HasValue) SetInputParameter("@EndDate", SqlDbType.DateTime, requestDetails.EndDate);
          // rowCount is passed straight to the procedure as @Rowcount, which is how the page size
          // in the summary reaches the query.
          SetInputParameter("@Rowcount", SqlDbType.Int, rowCount);
          // The whole result is loaded into a DataSet rather than streamed, and only its first
          // table is used.
          var ds = ExecuteDataSet("GCUSP_GetMemberCorrespondenceByFilter");

          // currentId starts at -1 so that the first row's ID differs from it and opens the first
          // object.
          int currentId = -1;
          CorrespondenceDetail returnObj = null;
          List<string> categoryList = new List<string>();
          // Rows are grouped by ID in a single pass. This depends on rows with the same ID being
          // next to each other. Example: rows (5,A), (5,B), (7,null) give ID 5 with ["A","B"] and
          // ID 7 with an empty array.
          foreach (DataRow item in ds.Tables[0].Rows)
          {
              var previousId = currentId;//keep the previous ID
              currentId = Convert.ToInt32(item[Correspondences.ID]);//get new ID
              // When a new ID appears, the finished object gets its collected categories and is
              // added to the result. A fresh object and category list are then started, and the
              // scalar fields are taken from this first row of the group.
              if (currentId != previousId)//create new obj when found new ID. the union view is ordered by ID
              {
                  if (returnObj != null)
                  {
                      returnObj.CategoryIds = categoryList.ToArray();
                      returnValue.Add(returnObj);
                  }

                  returnObj = new CorrespondenceDetail();
                  categoryList = new List<string>();

                  returnObj.ID = currentId;
                  returnObj.ActivateDate = Convert.ToDateTime(item[Correspondences.ActivateDate]);
                  returnObj.LastActionDate = Convert.ToDateTime(item[Correspondences.LastActionDate]);
                  returnObj.RaisedDate = Convert.ToDateTime(item[Correspondences.RaisedDate]);
                  returnObj.ReminderDate = Convert.ToDateTime(item[Correspondences.ReminderDate]);
                  returnObj.TerminateDate = Convert.ToDateTime(item[Correspondences.TerminateDate]);
                  returnObj.NextActionDate = Convert.ToDateTime(item[Correspondences.NextActionDate]);
                  returnObj.Conclusion = Convert.ToString(item[Correspondences.Conclusion]);
                  returnObj.Details = Convert.ToString(item[Correspondences.Details]);
                  returnObj.FileName = Convert.ToString(item[Correspondences.FileName]);
                  returnObj.HandlerUserID = Convert.ToString(item[Correspondences.HandlerUserID]);
                  returnObj.HandlerUserName = Convert.ToString(item[Correspondences.HandlerUserName]);
                  returnObj.RaisedByUserID = Convert.ToString(item[Correspondences.RaisedByUserID]);
                  returnObj.RaisedByUserName = Convert.ToString(item[Correspondences.RaisedByUserName]);
                  returnObj.Subject = Convert.ToString(item[Correspondences.Subject]);
                  returnObj.MemberID = Convert.ToInt32(item[Correspondences.MemberID]);
                  returnObj.Priority = Convert.ToInt16(item[Correspondences.Priority]);
                  returnObj.CorrespondenceType = (CorrespondenceType)Convert.ToByte(item[Correspondences.Type]);
                  returnObj.LastActionUserId = Convert.ToString(item[Correspondences.LastActionUserId]);
                  returnObj.LastActionUserName = Convert.ToString(item[Correspondences.LastActionUserName]);
              }
              // Rows whose category column is DBNull add nothing, so a correspondence without
              // categories ends with an empty CategoryIds array rather than one holding an empty
              // string.
              if (!item.IsNull(Correspondences.CorrespondenceCategoryId))
              {
                  categoryList.Add(Convert.ToString(item[Correspondences.CorrespondenceCategoryId]));
              }
          }
          // The last group has no following ID change to close it, so it is finished here after
          // the loop.
          if (returnObj != null)
          {
              returnObj.CategoryIds = categoryList.ToArray();
              returnValue.Add(returnObj);
          }
          return returnValue;
      }

      /// <summary>
      /// Get grouped correspondence categories tree
      /// </summary>
      /// <returns>Correspondence Category Tree</returns>
      public CorrespondenceCategoryGroup GetCorrespondenceCategories()
      {
          // The groups are fetched first because that call clears the parameter list.
          // GetCorrespondenceCategory sets no parameters itself and depends on this order.
          var categoryGroupResult = GetCorrespondenceCategoryGroup();
          var categoryResult = GetCorrespondenceCategory();
          CorrespondenceCategoryGroup rootResult = new CorrespondenceCategoryGroup();
          // The tree starts from groups whose ParentGroupID is an empty string. Convert.ToString
          // turns a DBNull parent into "", so groups with a null parent are also roots. The
          // returned root has only Groups filled.
          GetChilds(rootResult, string.Empty, categoryGroupResult, categoryResult);
          return rootResult;
      }

      /// <summary>
      /// Update a correspondence along with its categories
      /// It will throw an exception if it cannot find the correspondence
      /// </summary>
      public void Modify(CorrespondenceDetail correspondence)
      {
          //Modify
          int result = 0;
          // Sends the full record to the update procedure, using the same parameter set as Add. It
          // then reads a "rowCount" value from the first result row to confirm that a row was
          // changed.
          ResetParameters();
          SetInputParameter(Correspondences.ID, System.Data.SqlDbType.Int, correspondence.ID);
          SetInputParameter(Correspondences.MemberID, System.Data.SqlDbType.Int, correspondence.MemberID);
          SetInputParameter("CorrespondenceType", System.Data.SqlDbType.TinyInt, correspondence.CorrespondenceType);
          SetInputParameter(Correspondences.ActivateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ActivateDate));
          // LastActionDate and RaisedDate are sent only when set. At DateTime.MinValue the
          // parameter is left out, not sent as a null date.
          if (correspondence.LastActionDate != DateTime.MinValue)
          {
              SetInputParameter(Correspondences.LastActionDate, System.Data.SqlDbType.DateTime, correspondence.LastActionDate);
          }

          if (correspondence.RaisedDate != DateTime.MinValue)
          {
              SetInputParameter(Correspondences.RaisedDate, System.Data.SqlDbType.DateTime, correspondence.RaisedDate);
          }
          // The optional dates go through GivenOrVbNull, so an unset DateTime.MinValue is raised
          // to VbNullDateTime before it is sent.
          SetInputParameter(Correspondences.NextActionDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.NextActionDate));
          SetInputParameter(Correspondences.ReminderDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ReminderDate));
          SetInputParameter(Correspondences.TerminateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.TerminateDate));
          SetInputParameter(Correspondences.Conclusion, System.Data.SqlDbType.Text, correspondence.Conclusion ?? string.Empty);
          SetInputParameter(Correspondences.Details, System.Data.SqlDbType.Text, correspondence.Details ?? string.Empty);
          SetInputParameter("HandlerUserId", System.Data.SqlDbType.NVarChar, correspondence.HandlerUserID ?? string.Empty);
          SetInputParameter("RaisedbyUserId", System.Data.SqlDbType.NVarChar, (object)correspondence.RaisedByUserID);
          SetInputParameter(Correspondences.Subject, System.Data.SqlDbType.NVarChar, correspondence.Subject ?? string.Empty);
          SetInputParameter(Correspondences.Priority, System.Data.SqlDbType.TinyInt, correspondence.Priority);
          SetInputParameter(Correspondences.FileName, System.Data.SqlDbType.NVarChar, correspondence.FileName ?? string.Empty);
          // Categories are sent as one comma-separated string, for example ["3","8"] becomes
          // "3,8". A null array becomes an empty string.
          SetInputParameter("CategoryIds", System.Data.SqlDbType.NVarChar, correspondence.CategoryIds == null ? string.Empty : string.Join(",", correspondence.CategoryIds));
          SetInputParameter(Correspondences.LastActionUserId, System.Data.SqlDbType.NVarChar, (object)correspondence.LastActionUserId);

          SqlDataReader dataReader = ExecuteStoredProc("GCUSP_UpdateMemberCorrespondence");
          // Only the first row's rowCount is read. The loop breaks after one row.
          if (dataReader.HasRows)
          {
              while (dataReader.Read())
              {
                  result = Convert.ToInt32(dataReader["rowCount"]);
                  break;
              }
          }
          dataReader.Close();
          // Either no result row or a rowCount of 0 ends in this exception, which callers treat as
          // the record having changed or gone.
          if (result == 0)
              throw new Exception("The item of correspondence may have been updated or removed.  Please close this message and the correspondence items will be refreshed");
      }

      /// <summary>
      /// Add a correspondence along with its categories to db
      /// </summary>
      public void Add(CorrespondenceDetail correspondence)
      {
          //Add
          ResetParameters();
          // Uses the same parameters as Modify but runs the insert procedure through
          // ExecuteNonQuery, so any value it returns is ignored here.
          SetInputParameter(Correspondences.ID, System.Data.SqlDbType.Int, correspondence.ID);
          SetInputParameter(Correspondences.MemberID, System.Data.SqlDbType.Int, correspondence.MemberID);
          SetInputParameter("CorrespondenceType", System.Data.SqlDbType.TinyInt, correspondence.CorrespondenceType);
          SetInputParameter(Correspondences.ActivateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ActivateDate));
          if (correspondence.LastActionDate != DateTime.MinValue)
          {
              SetInputParameter(Correspondences.LastActionDate, System.Data.SqlDbType.DateTime, correspondence.LastActionDate);
          }

          if (correspondence.RaisedDate != DateTime.MinValue)
          {
              SetInputParameter(Correspondences.RaisedDate, System.Data.SqlDbType.DateTime, correspondence.RaisedDate);
          }
          SetInputParameter(Correspondences.NextActionDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.NextActionDate));
          SetInputParameter(Correspondences.ReminderDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ReminderDate));
          SetInputParameter(Correspondences.TerminateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.TerminateDate));
          SetInputParameter(Correspondences.Conclusion, System.Data.SqlDbType.Text, correspondence.Conclusion ?? string.Empty);
          SetInputParameter(Correspondences.Details, System.Data.SqlDbType.Text, correspondence.Details ?? string.Empty);
          SetInputParameter("HandlerUserId", System.Data.SqlDbType.NVarChar, correspondence.HandlerUserID ?? string.Empty);
          SetInputParameter("RaisedbyUserId", System.Data.SqlDbType.NVarChar, (object)correspondence.RaisedByUserID);
          SetInputParameter(Correspondences.Subject, System.Data.SqlDbType.NVarChar, correspondence.Subject ?? string.Empty);
          SetInputParameter(Correspondences.Priority, System.Data.SqlDbType.TinyInt, correspondence.Priority);
          SetInputParameter(Correspondences.FileName, System.Data.SqlDbType.NVarChar, correspondence.FileName ?? string.Empty);
          SetInputParameter("CategoryIds", System.Data.SqlDbType.NVarChar, correspondence.CategoryIds == null ? string.Empty : string.Join(",", correspondence.CategoryIds));
          SetInputParameter(Correspondences.LastActionUserId, System.Data.SqlDbType.NVarChar, (object)correspondence.LastActionUserId);


          ExecuteNonQuery("GCUSP_InsertMemberCorrespondence");
      }


      #region private

      /// <summary>
      /// Reads every category row with whatever parameters are currently set. This method does not
      /// reset them.
      /// </summary>
      private List<CorrespondenceCategory> GetCorrespondenceCategory()
      {
          var result = new List<CorrespondenceCategory>();

          SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetCorrespondenceCategories");

          while (dataReader.Read())
          {
              result.Add(CreateCorrespondenceCategory(dataReader));
          }

          dataReader.Close();

          return result;
      }
      /// <summary>
      /// Reads every category group as a flat list. The parent links are resolved later by
      /// GetChilds.
      /// </summary>
      private List<CategoryGroup> GetCorrespondenceCategoryGroup()
      {
          var result = new List<CategoryGroup>();

          ResetParameters();
          SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetCorrespondenceCategoryGroups");

          while (dataReader.Read())
          {
              result.Add(CreateCorrespondenceCategoryGroup(dataReader));
          }

          dataReader.Close();

          return result;
      }

      // Recursive function
      // Conditional Parent Group Id is "String.Empty"
      private void GetChilds(CorrespondenceCategoryGroup result, string condition, List<CategoryGroup> CorrespondenceCategoryGroupList, List<CorrespondenceCategory> CorrespondenceCategoryList)
      {
          // Selects the groups whose parent ID equals condition. An empty list leaves
          // result.Groups unset instead of giving an empty array.
          List<CategoryGroup> rootGroups = CorrespondenceCategoryGroupList.Where<CategoryGroup>(a => a.ParentGroupID == condition).ToList();
          if (rootGroups.Count > 0)
          {
              // Each child node copies Id and Description from the flat group. It receives the
              // categories whose CorrespondenceCategoryGroupID equals that group's Id.
              result.Groups = new CorrespondenceCategoryGroup[rootGroups.Count];
              for (int i = 0; i < rootGroups.Count; i++)
              {
                  result.Groups[i] = new Transport.ResultObjects.CorrespondenceCategoryGroup() { Id = rootGroups[i].Id, Description = rootGroups[i].Description };
                  // The lambdas capture the loop variable i, but ToArray and ToList run them at
                  // once, so each lookup uses the current group.
                  result.Groups[i].Categories = CorrespondenceCategoryList.Where<CorrespondenceCategory>(a => a.CorrespondenceCategoryGroupID == rootGroups[i].Id).ToArray<CorrespondenceCategory>();
                  var rootChilds = CorrespondenceCategoryGroupList.Where<CategoryGroup>(a => a.ParentGroupID == rootGroups[i].Id).ToList();
                  // Recurses with this group's Id as the new parent condition only when the group
                  // has children. Leaf groups keep a null Groups array.
                  if (rootChilds != null && rootChilds.Count > 0) GetChilds(result.Groups[i], rootGroups[i].Id, CorrespondenceCategoryGroupList, CorrespondenceCategoryList);
              }
          }


      }

      /// <summary>
      /// Convert.ToString turns a DBNull ParentGroupID into an empty string, which GetChilds then
      /// treats as a root.
      /// </summary>
      private CategoryGroup CreateCorrespondenceCategoryGroup(SqlDataReader dr)
      {
          CategoryGroup item = new CategoryGroup();
          item.Id = Convert.ToString(dr["Id"]);
          item.Description = Convert.ToString(dr[Correspondences.Description]);
          item.ParentGroupID = Convert.ToString(dr["ParentGroupID"]);
          return item;
      }

      /// <summary>
      /// Maps one row to the older CorrespondenceDetails shape used by the obsolete member query.
      /// Every date column passes through Convert.ToDateTime, and Type is read as a byte and cast
      /// to the enum.
      /// </summary>
      private Transport.CorrespondenceDetails ReadDataReader(System.Data.SqlClient.SqlDataReader dr)
      {
          Transport.CorrespondenceDetails returnObj = new Transport.CorrespondenceDetails();
          returnObj.ActivateDate = Convert.ToDateTime(dr[Correspondences.ActivateDate]);
          returnObj.LastActionDate = Convert.ToDateTime(dr[Correspondences.LastActionDate]);
          returnObj.RaisedDate = Convert.ToDateTime(dr[Correspondences.RaisedDate]);
          returnObj.ReminderDate = Convert.ToDateTime(dr[Correspondences.ReminderDate]);
          returnObj.TerminateDate = Convert.ToDateTime(dr[Correspondences.TerminateDate]);
          returnObj.NextActionDate = Convert.ToDateTime(dr[Correspondences.NextActionDate]);
          returnObj.Conclusion = Convert.ToString(dr[Correspondences.Conclusion]);
          returnObj.Details = Convert.ToString(dr[Correspondences.Details]);
          returnObj.FileName = Convert.ToString(dr[Correspondences.FileName]);
          returnObj.HandlerUserID = Convert.ToString(dr[Correspondences.HandlerUserID]);
          returnObj.RaisedByUserID = Convert.ToString(dr[Correspondences.RaisedByUserID]);
          returnObj.Subject = Convert.ToString(dr[Correspondences.Subject]);
          returnObj.ID = Convert.ToInt32(dr[Correspondences.ID]);
          returnObj.MemberID = Convert.ToInt32(dr[Correspondences.MemberID]);
          returnObj.Priority = Convert.ToInt16(dr[Correspondences.Priority]);
          returnObj.Type = (CorrespondenceType)Convert.ToByte(dr[Correspondences.Type]);
          // Marks the object as Loaded, which sets it apart from objects created in memory.
          returnObj.DataState = Transport.DataState.Loaded;
          return returnObj;
      }

      /// <summary>
      /// Maps one row to a CorrespondenceDetail. Optional columns are read only when ColumnExists
      /// finds them, so the same mapper serves result sets with or without user names, last-action
      /// fields and categories.
      /// </summary>
      private CorrespondenceDetail ReadDataReaderForDetail(System.Data.SqlClient.SqlDataReader dr)
      {
          CorrespondenceDetail returnObj = new CorrespondenceDetail();
          List<string> categoryList = new List<string>();
          returnObj.ID = Convert.ToInt32(dr[Correspondences.ID]);
          returnObj.ActivateDate = Convert.ToDateTime(dr[Correspondences.ActivateDate]);
          returnObj.LastActionDate = Convert.ToDateTime(dr[Correspondences.LastActionDate]);
          returnObj.RaisedDate = Convert.ToDateTime(dr[Correspondences.RaisedDate]);
          returnObj.ReminderDate = Convert.ToDateTime(dr[Correspondences.ReminderDate]);
          returnObj.TerminateDate = Convert.ToDateTime(dr[Correspondences.TerminateDate]);
          returnObj.NextActionDate = Convert.ToDateTime(dr[Correspondences.NextActionDate]);
          returnObj.Conclusion = Convert.ToString(dr[Correspondences.Conclusion]);
          returnObj.Details = Convert.ToString(dr[Correspondences.Details]);
          returnObj.FileName = Convert.ToString(dr[Correspondences.FileName]);
          returnObj.HandlerUserID = Convert.ToString(dr[Correspondences.HandlerUserID]);
          // The user-name columns are joined from elsewhere and are not always present. When a
          // column is missing, the property keeps its default.
          if (ColumnExists(HandlerUserName, dr)) returnObj.HandlerUserName = Convert.ToString(dr[Correspondences.HandlerUserName]);
          returnObj.RaisedByUserID = Convert.ToString(dr[Correspondences.RaisedByUserID]);
          if (ColumnExists(RaisedByUserName, dr)) returnObj.RaisedByUserName = Convert.ToString(dr[Correspondences.RaisedByUserName]);
          returnObj.Subject = Convert.ToString(dr[Correspondences.Subject]);
          returnObj.MemberID = Convert.ToInt32(dr[Correspondences.MemberID]);
          returnObj.Priority = Convert.ToInt16(dr[Correspondences.Priority]);
          returnObj.CorrespondenceType = (CorrespondenceType)Convert.ToByte(dr[Correspondences.Type]);
          // When the category column exists, its value is always added. A DBNull value becomes an
          // empty-string entry, unlike the DataSet path, which skips nulls.
          if (ColumnExists(CorrespondenceCategoryId, dr))
          {
              categoryList.Add(Convert.ToString(dr[CorrespondenceCategoryId]));
          }
          // CategoryIds always ends up non-null, holding zero or one entry. GetCorrespondence
          // relies on this when it concatenates rows.
          returnObj.CategoryIds = categoryList.ToArray();
          if (ColumnExists(LastActionUserName, dr))
          {
              returnObj.LastActionUserName = Convert.ToString(dr[LastActionUserName]);
          }
          if (ColumnExists(LastActionUserId, dr))
          {
              returnObj.LastActionUserId = Convert.ToString(dr[LastActionUserId]);
          }

          return returnObj;
      }

      /// <summary>
      /// Builds a leaf category. CorrespondenceCategoryGroupID is the key GetChilds uses to attach
      /// it to a group node.
      /// </summary>
      private CorrespondenceCategory CreateCorrespondenceCategory(SqlDataReader dr)
      {
          CorrespondenceCategory item = new CorrespondenceCategory();
          item.Id = Convert.ToString(dr["Id"]);
          item.Description = Convert.ToString(dr[Correspondences.Description]);
          item.CorrespondenceCategoryGroupID = Convert.ToString(dr["CorrespondenceCategoryGroupID"]);

          return item;
      }


      #endregion

      /// <summary>
      /// An insert variant that stamps the dates itself and returns the value that
      /// ExecuteStoredProc writes into the ref argument. Unlike Add, it does not send
      /// LastActionUserId.
      /// </summary>
      internal int AddWithReturnValue(CorrespondenceDetail correspondence)
      {
          //Add
          ResetParameters();
          SetInputParameter(Correspondences.ID, System.Data.SqlDbType.Int, correspondence.ID);
          SetInputParameter(Correspondences.MemberID, System.Data.SqlDbType.Int, correspondence.MemberID);
          SetInputParameter("CorrespondenceType", System.Data.SqlDbType.TinyInt, correspondence.CorrespondenceType);
          SetInputParameter(Correspondences.ActivateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ActivateDate));
          // LastActionDate and RaisedDate always use the current local time, and any values set on
          // correspondence are ignored.
          SetInputParameter(Correspondences.LastActionDate, System.Data.SqlDbType.DateTime, DateTime.Now);
          SetInputParameter(Correspondences.RaisedDate, System.Data.SqlDbType.DateTime, DateTime.Now);



          SetInputParameter(Correspondences.NextActionDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.NextActionDate));
          SetInputParameter(Correspondences.ReminderDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.ReminderDate));
          SetInputParameter(Correspondences.TerminateDate, System.Data.SqlDbType.DateTime, GivenOrVbNull(correspondence.TerminateDate));
          SetInputParameter(Correspondences.Conclusion, System.Data.SqlDbType.Text, correspondence.Conclusion ?? string.Empty);
          SetInputParameter(Correspondences.Details, System.Data.SqlDbType.Text, correspondence.Details ?? string.Empty);
          SetInputParameter("HandlerUserId", System.Data.SqlDbType.NVarChar, correspondence.HandlerUserID ?? string.Empty);
          SetInputParameter("RaisedbyUserId", System.Data.SqlDbType.NVarChar, (object)correspondence.RaisedByUserID);
          SetInputParameter(Correspondences.Subject, System.Data.SqlDbType.NVarChar, correspondence.Subject ?? string.Empty);
          SetInputParameter(Correspondences.Priority, System.Data.SqlDbType.TinyInt, correspondence.Priority);
          SetInputParameter(Correspondences.FileName, System.Data.SqlDbType.NVarChar, correspondence.FileName ?? string.Empty);
          SetInputParameter("CategoryIds", System.Data.SqlDbType.NVarChar, correspondence.CategoryIds == null ? string.Empty : string.Join(",", correspondence.CategoryIds));

          // result starts at 0, which is what the caller receives if the procedure call writes no
          // value.
          int result = 0;
          ExecuteStoredProc("GCUSP_InsertMemberCorrespondence", ref result);
          // Parameters are cleared after the call as well, so these inputs do not carry over into
          // the next operation on this object.
          ResetParameters();
          return result;
      }

      /// <summary>
      /// Clamps dates. Any date earlier than VbNullDateTime, such as an unset DateTime.MinValue,
      /// becomes VbNullDateTime, and later dates pass through unchanged.
      /// </summary>
      private DateTime GivenOrVbNull(DateTime given)
      {
          return given < VbNullDateTime ? VbNullDateTime : given;
      }

  }
}
