/*
 * Writes archive job runs and their criteria through stored procedures, and reads them back by
 * mapping DataTable rows into ArchiveJobHistory, ArchiveJobCrieteria, ArchiveJobHistoryDetail and
 * ArchiveExceptionList objects. AddJobHistory returns the run id that keys the criteria rows and
 * the later lookups. Several history readers build each job from its row and then call
 * GetAllJobHistoryCrieteria and GetAllJobHistoryDetails, or GetAllArchiveExceptionList, once per
 * row. These nested calls reset and refill the same parameter state while the outer loop is still
 * running. That works because the outer DataTable is fully loaded before the loop starts. Paged
 * exception access pairs a count query with a page query, both keyed by run id.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using System;
using System.Data;
using System.Data.Linq;

namespace MeldaRen.Core.Data
{
    public class DBArchiveJobHistory : BaseDataObject
    {
        public int AddJobHistory(string userId, DateTime jobStartDateTime, DateTime selectedEndDateTime)
        {
            SetInputParameter("@UserID", SqlDbType.VarChar, 15, userId);
            SetInputParameter("@TimeStarted", SqlDbType.DateTime, jobStartDateTime);
            SetInputParameter("@SelectedCompletionTime", SqlDbType.DateTime, selectedEndDateTime);
            // Convert.ToInt32 turns the scalar returned by MC_AddJobHistory into the run id that
            // is handed back to the caller, and a null reference becomes 0.
            var runId = Convert.ToInt32(ExecuteScalar("MC_AddJobHistory", CommandType.StoredProcedure));
            return runId;
        }

        public void AddJobCrieteria(int runId, string type, DateTime olderthen, string status, string siteids)
        {
            SetInputParameter("@runid", SqlDbType.VarChar, 50, runId);
            SetInputParameter("@type", SqlDbType.VarChar, 50, type);
            SetInputParameter("@olderthen", SqlDbType.DateTime, olderthen.ToString("yyyy-MM-dd HH:mm:ss"));    
            SetInputParameter("@status", SqlDbType.VarChar, 1000, status);
            SetInputParameter("@SiteIds", SqlDbType.VarChar, 1000, siteids);

            // The object returned by ExecuteStoredProc is disposed at once by the empty using
            // block, since only the procedure's side effect is wanted.
            using (ExecuteStoredProc("MC_AddJobCriteria")) { }
        }

        public List<ArchiveJobHistory> GetAllJobHistory()
        {
            List<ArchiveJobHistory> list = new List<ArchiveJobHistory>();
            ResetParameters();
            var dt = ExecuteDataTable("MC_GetAllJobHistory", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistory archiveJob = new ArchiveJobHistory();
                archiveJob.RunId = Convert.ToInt32(row["RunID"]);
                archiveJob.UserID = row["UserID"].ToString();
                archiveJob.TimeStarted = Convert.ToDateTime(row["TimeStarted"]);
                // DBNull.Value.ToString() yields an empty string, so a null completion time leaves
                // TimeCompleted at its default instead of reaching Convert.ToDateTime.
                if(row["TimeCompleted"].ToString() != "")
                archiveJob.TimeCompleted = Convert.ToDateTime(row["TimeCompleted"]);
                archiveJob.SelectedCompletionTime = Convert.ToDateTime(row["SelectedCompletionTime"]);
                // Here a null Successful column is read as false; the other readers in this class
                // pass the value straight to Convert.ToBoolean.
                archiveJob.Successful = !row.IsNull("Successful") && Convert.ToBoolean(row["Successful"]);
                // Each job row triggers two further queries, so N rows cost 1 + 2N procedure
                // calls: 10 runs make 21.
                archiveJob.ArchiveJobCrieterias = GetAllJobHistoryCrieteria(archiveJob.RunId);
                archiveJob.ArchiveJobHistoryDetails = GetAllJobHistoryDetails(archiveJob.RunId);
                list.Add(archiveJob);
            }
            return list;
        }

        /// <summary>
        /// Only the job's own columns are mapped here, with no criteria, details or exception lists
        /// attached, so this reader issues a single query.
        /// </summary>
        public List<ArchiveJobHistory> GetAllJobHistoryExceptionList()
        {
            List<ArchiveJobHistory> list = new List<ArchiveJobHistory>();
            ResetParameters();
            var dt = ExecuteDataTable("MC_GetAllJobHistoryForExceptionList", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistory archiveJob = new ArchiveJobHistory();
                archiveJob.RunId = Convert.ToInt32(row["RunID"]);
                archiveJob.UserID = row["UserID"].ToString();
                archiveJob.TimeStarted = Convert.ToDateTime(row["TimeStarted"]);
                if (row["TimeCompleted"].ToString() != "")
                    archiveJob.TimeCompleted = Convert.ToDateTime(row["TimeCompleted"]);
                archiveJob.SelectedCompletionTime = Convert.ToDateTime(row["SelectedCompletionTime"]);
                archiveJob.Successful = Convert.ToBoolean(row["Successful"]);
                list.Add(archiveJob);
            }
            return list;
        }

        public List<ArchiveJobCrieteria> GetAllJobHistoryCrieteria(int runid)
        {
            List<ArchiveJobCrieteria> list = new List<ArchiveJobCrieteria>();

            ResetParameters();
            SetInputParameter("@RunID", SqlDbType.Int, runid);
            var dt = ExecuteDataTable("MC_GetJobHistoryCriteria", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobCrieteria crieteria = new ArchiveJobCrieteria();
                // An OlderThen value whose text is "0" is shown as "N/A"; any other value is
                // parsed as a date and reformatted as dd/MM/yyyy text.
                crieteria.Olderthen = row["OlderThen"].ToString() == "0" ? "N/A" : Convert.ToDateTime(row["OlderThen"]).ToString("dd/MM/yyyy");
                crieteria.RunId = Convert.ToInt32(row["RunID"]);
                // A blank or whitespace-only status becomes "N/A"; otherwise the original,
                // untrimmed text is kept.
                crieteria.Status = row["Status"].ToString().Trim() == "" ? "N/A" : row["Status"].ToString();
                crieteria.Type = row["Type"].ToString();
                // The site ids column is read under the lower-case name "siteids" and gets the
                // same blank-to-"N/A" rule as Status.
                crieteria.SiteID = row["siteids"].ToString().Trim() == "" ? "N/A" : row["siteids"].ToString();
                list.Add(crieteria);
            }
            return list;            
        }

        /// <summary>
        /// Returns one entry per table touched by the run, carrying copied and deleted row counts
        /// for that run id.
        /// </summary>
        public List<ArchiveJobHistoryDetail> GetAllJobHistoryDetails(int runid)
        {
            List<ArchiveJobHistoryDetail> list = new List<ArchiveJobHistoryDetail>();
            ResetParameters();
            SetInputParameter("@RunID", SqlDbType.Int, runid);
            var dt = ExecuteDataTable("MC_GetJobHistoryDetails", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistoryDetail detail = new ArchiveJobHistoryDetail();
                detail.ArchiveRowsCopied = Convert.ToInt32(row["ArchiveRowsCopied"]);
                detail.RunId = Convert.ToInt32(row["RunID"]);
                detail.LiveRowsDeleted = Convert.ToInt32(row["LiveRowsDeleted"]);
                detail.TableName = row["TableName"].ToString();
                detail.TypeOfData = row["TypeOfData"] == null ? string.Empty : row["TypeOfData"].ToString();    
                list.Add(detail);
            }
            return list;
            
        }

        /// <summary>
        /// Maps every exception row for one run; the type column is read as "TypeofData", a
        /// different casing from the detail query's "TypeOfData".
        /// </summary>
        public List<ArchiveExceptionList> GetAllArchiveExceptionList(int runid)
        {
            List<ArchiveExceptionList> list = new List<ArchiveExceptionList>();
            ResetParameters();
            SetInputParameter("@RunID", SqlDbType.Int, runid);
            var dt = ExecuteDataTable("MC_GetExceptionListDetails", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveExceptionList exceptionlist= new ArchiveExceptionList();
                exceptionlist.ExceptionMessage = row["Exception"].ToString();
                // MemberID and Stage go through Convert.ToInt32, so each row must carry numeric
                // values in both columns.
                exceptionlist.MemberID = Convert.ToInt32(row["MemberID"]);
                exceptionlist.Stage = Convert.ToInt32(row["Stage"]);
                exceptionlist.TableName = row["TableName"].ToString();
                exceptionlist.TypeOfData = row["TypeofData"].ToString();
                list.Add(exceptionlist);
            }
            return list;
        }

        public List<ArchiveJobHistory> GetJobHistory(DateTime startDate, DateTime endDate, string userid, string successful)
        {
            List<ArchiveJobHistory> list = new List<ArchiveJobHistory>();
            ResetParameters();
            SetInputParameter("@startdate", SqlDbType.DateTime, startDate);
            SetInputParameter("@enddate", SqlDbType.DateTime, endDate);
            // The userid and successful filters are sent as VarChar with no size, and how they
            // narrow the result is left to MC_GetJobHistory.
            SetInputParameter("@userid", SqlDbType.VarChar, userid);
            SetInputParameter("@successful", SqlDbType.VarChar, successful);

            var dt = ExecuteDataTable("MC_GetJobHistory", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistory archiveJob = new ArchiveJobHistory();
                archiveJob.RunId = Convert.ToInt32(row["RunID"]);
                archiveJob.UserID = row["UserID"].ToString();
                archiveJob.TimeStarted = Convert.ToDateTime(row["TimeStarted"]);
                if (row["TimeCompleted"].ToString() != "")
                    archiveJob.TimeCompleted = Convert.ToDateTime(row["TimeCompleted"]);
                archiveJob.SelectedCompletionTime = Convert.ToDateTime(row["SelectedCompletionTime"]);
                archiveJob.Successful = Convert.ToBoolean(row["Successful"]);
                // As in GetAllJobHistory, each returned run adds a criteria query and a details
                // query, so N rows cost 1 + 2N procedure calls.
                archiveJob.ArchiveJobCrieterias = GetAllJobHistoryCrieteria(archiveJob.RunId);
                archiveJob.ArchiveJobHistoryDetails = GetAllJobHistoryDetails(archiveJob.RunId);
                list.Add(archiveJob);
            }
            return list;
        }

        /// <summary>
        /// Returns runs within the date range for the user together with their exception rows, and
        /// does not attach criteria or details.
        /// </summary>
        public List<ArchiveJobHistory> GetJobHistoryWithExceptionList(DateTime startDate, DateTime endDate, string userid, string runid)
        {
            List<ArchiveJobHistory> list = new List<ArchiveJobHistory>();
            ResetParameters();
            SetInputParameter("@startdate", SqlDbType.DateTime, startDate);
            SetInputParameter("@enddate", SqlDbType.DateTime, endDate);
            SetInputParameter("@userid", SqlDbType.VarChar, userid);
            SetInputParameter("@runid", SqlDbType.Int, runid);

            var dt = ExecuteDataTable("MC_GetJobHistoryForExceptionList", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistory archiveJob = new ArchiveJobHistory();
                archiveJob.RunId = Convert.ToInt32(row["RunID"]);
                archiveJob.UserID = row["UserID"].ToString();
                archiveJob.TimeStarted = Convert.ToDateTime(row["TimeStarted"]);
                if (row["TimeCompleted"].ToString() != "")
                    archiveJob.TimeCompleted = Convert.ToDateTime(row["TimeCompleted"]);
                archiveJob.SelectedCompletionTime = Convert.ToDateTime(row["SelectedCompletionTime"]);
                archiveJob.Successful = Convert.ToBoolean(row["Successful"]);
                // Only the exception list is loaded per row, giving 1 + N procedure calls for N
                // runs.
                archiveJob.ArchiveExceptionLists = GetAllArchiveExceptionList(archiveJob.RunId);
                list.Add(archiveJob);
            }
            return list;
        }

        /// <summary>
        /// Every row that MC_GetJobHistoryRunId yields is returned as a list, each with its
        /// exception list attached.
        /// </summary>
        public List<ArchiveJobHistory> GetJobHistoryByRunIdWithExceptionList(int runid)
        {
            List<ArchiveJobHistory> list = new List<ArchiveJobHistory>();
            ResetParameters();
            SetInputParameter("@runid", SqlDbType.Int, runid);
            
            var dt = ExecuteDataTable("MC_GetJobHistoryRunId", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                ArchiveJobHistory archiveJob = new ArchiveJobHistory();
                archiveJob.RunId = Convert.ToInt32(row["RunID"]);
                archiveJob.UserID = row["UserID"].ToString();
                archiveJob.TimeStarted = Convert.ToDateTime(row["TimeStarted"]);
                if (row["TimeCompleted"].ToString() != "")
                    archiveJob.TimeCompleted = Convert.ToDateTime(row["TimeCompleted"]);
                archiveJob.SelectedCompletionTime = Convert.ToDateTime(row["SelectedCompletionTime"]);
                archiveJob.Successful = Convert.ToBoolean(row["Successful"]);
                archiveJob.ArchiveExceptionLists = GetAllArchiveExceptionList(archiveJob.RunId);
                list.Add(archiveJob);
            }
            return list;
        }

        /// <summary>
        /// Run ids are returned as strings taken from the RunId column, in the order the procedure
        /// yields them.
        /// </summary>
        public List<string> GetAllArchiveExceptionRunIds()
        {
            var list = new List<string>();

            ResetParameters();
            var dt = ExecuteDataTable("MC_GetAllArchiveExceptionRunIds", CommandType.StoredProcedure);

            foreach (DataRow row in dt.Rows)
            {
                list.Add(row["RunId"].ToString());
            }
            return list;
        }

        public int GetExceptionListDetailsCountByRunId(int runId)
        {
            this.ResetParameters();

            this.SetInputParameter("@RunID", SqlDbType.Int, runId);

            var dt = base.ExecuteDataTable("MC_GetExceptionListDetailsCountByRunID", CommandType.StoredProcedure);

            // An empty result gives 0; otherwise only the first row's ExceptionCount is read and
            // any further rows are ignored.
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["ExceptionCount"]);
            }

            return 0;
        }

        /// <summary>
        /// The page size and whether numbering starts at 0 or 1 are decided inside
        /// MC_GetExceptionListPagedData; pageNumber is passed through unchanged.
        /// </summary>
        public List<ArchiveExceptionList> GetExceptionListPagedData(int runId, int pageNumber)
        {
            var list = new List<ArchiveExceptionList>();

            this.ResetParameters();

            this.SetInputParameter("@RunID", SqlDbType.Int, runId);
            this.SetInputParameter("@pagenumber", SqlDbType.Int, pageNumber);

            var dt = base.ExecuteDataTable("MC_GetExceptionListPagedData", CommandType.StoredProcedure);

            // Rows are mapped exactly as in GetAllArchiveExceptionList, so both methods yield
            // objects of the same shape for the same run.
            foreach (DataRow row in dt.Rows)
            {
                ArchiveExceptionList exceptionlist = new ArchiveExceptionList();
                exceptionlist.Stage = Convert.ToInt32(row["Stage"]);
                exceptionlist.TypeOfData = row["TypeofData"].ToString();
                exceptionlist.TableName = row["TableName"].ToString();
                exceptionlist.MemberID = Convert.ToInt32(row["MemberID"]);
                exceptionlist.ExceptionMessage = row["Exception"].ToString();
                list.Add(exceptionlist);
            }

            return list;
        }
    }
}
