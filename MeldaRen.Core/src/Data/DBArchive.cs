/*
 * Builds SQL Server Agent jobs that archive data through stored procedures. CreateJob makes the
 * job. Each Create…ArchivingJob method composes a T-SQL batch that switches to the members
 * database (a name prefix, "_" and DatabasePrefix.Members) and executes one archiving procedure,
 * then appends that batch as a step to the Job it is given, using SQLDBAgentJobs. All of them
 * except the members method first record the run's criteria through DBArchiveJobHistory under the
 * same runId. CreateUpdateJobHistoryStep adds a step that passes that runId to
 * MC_UpdateJobHistory, and CreateJobSchedule gives the job a one-time start.
 */
using System;
using System.Configuration;
using MeldaRen.Core.HelperClasses;
using Microsoft.SqlServer.Management;
using Microsoft.SqlServer.Management.Smo.Agent;
namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Holds no fields, and each method creates its own SQLDBAgentJobs and DBArchiveJobHistory, so
    /// the only state shared between calls is the Job object and the runId the caller passes to
    /// each.
    /// </summary>
    public class DBArchive : MeldaRen.Core.Data.BaseObjects.BaseDataObject
    {
        /// <summary>
        /// This method creates DB Archiving Job to Archive old members
        /// </summary>
        public void CreateMembersArchivingJob(string dbPrefix, string p1Sqlformat, string status, string p2Sqlformat, int runId, string jobSelectedEndDateTime, string sites,Job job )
        {
            // The database prefix comes from the dbPrefix argument here, while the other methods
            // read it from app settings. String arguments are escaped so a value such as O'Neil
            // becomes 'O''Neil' inside its literal; runId is concatenated as an integer.
            string sql = "Use " + QuoteDatabaseName(dbPrefix + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartMemberArchiving] '" + EscapeSqlLiteral(p1Sqlformat) + "','" + EscapeSqlLiteral(status) + "','" + EscapeSqlLiteral(p2Sqlformat) + "'," + runId + ",'" + EscapeSqlLiteral(jobSelectedEndDateTime) + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            // The step name ends with the raw sites text, so calling this once per sites value
            // gives each step a distinct name, and repeating a sites value repeats the name.
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveMembersStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Price levels
        /// </summary>
        public void CreatePriceLevelsArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sitegroups, string PriceLevelIds)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The criteria row is written before any step exists, dated DateTime.Now and described
            // by sitegroups; it is kept even if a later step creation throws.
            db.AddJobCrieteria(runId, "PriceLevels", DateTime.Now, string.Empty, sitegroups);
            // Dates are formatted to text and concatenated without EscapeSqlLiteral; only the
            // free-text arguments are escaped.
            string jobDateText = jobDate.ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            // AppSettingsReader.GetValue throws InvalidOperationException when the "databasename"
            // key is absent, so no step is added in that case, although the history row above
            // already exists.
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // Split on an empty string yields one empty element, which the remainder pass below
            // skips, so no step is created for an empty id list.
            string[] PriceLevelIdsArray = PriceLevelIds.Split(',');
            // Ids are sent in batches of 100 per job step. For 250 ids this gives 2 full batches
            // and a remainder of 50.
            int noOfQuestionPulls = PriceLevelIdsArray.Length / 100;
            int remainingNoOfQuestionPulls = PriceLevelIdsArray.Length % 100;
            int i = 0;
            int n = 0;
            string strIds = "";
            string sql;
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            for (int a = 0; a < noOfQuestionPulls; a++)
            { 
                // For the 250-id example, a = 0 covers indexes 0–99 and a = 1 covers 100–199,
                // leaving n = 200 after the loop.
                i = a * 100;
                n = i + 100;
                for (int b = i; b < n; b++)
                {
                    // While strIds is still empty, the next element replaces it rather than being
                    // appended. Empty entries at the start of a batch therefore leave no leading
                    // comma.
                    strIds = strIds == "" ? PriceLevelIdsArray[b] : strIds + "," + PriceLevelIdsArray[b];
                }
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartPriceLevelsArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                sqlAgentJob.CreateJobStep(job, sql, "ArchivePriceLevelsStep" + a);
                // Reset so that the next batch, or the remainder pass, starts from an empty list.
                strIds = string.Empty;
            }
            // n is the end of the last full batch, or 0 when there were fewer than 100 ids, so
            // this pass covers the tail. With 250 ids it reads indexes 200–249, and with 50 ids it
            // reads 0–49.
            for (int a = n; a < n + remainingNoOfQuestionPulls; a++)
            {
                strIds = strIds == "" ? PriceLevelIdsArray[a] : strIds + "," + PriceLevelIdsArray[a];
            }
            // Skipped when the count is an exact multiple of 100, such as 200 ids with remainder
            // 0, so no empty step is added.
            if (strIds != string.Empty)
            {
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartPriceLevelsArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                // The tail step continues the numbering after the full batches. With 250 ids the
                // steps are named Step0, Step1 and Step2.
                sqlAgentJob.CreateJobStep(job, sql, "ArchivePriceLevelsStep" + noOfQuestionPulls);
            }
        }

        /// <summary>
        /// This method creates DB Arching job to Archive Products
        /// </summary>
        public void CreateProductsArchivingJob(object jobDate, object runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sitegroups, string ProductIds)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            db.AddJobCrieteria(runId, "Products", DateTime.Now, string.Empty, sitegroups);
            // Convert.ToDateTime on a null object returns DateTime.MinValue. It throws when
            // jobDate is neither a DateTime nor convertible text.
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            string[] ProductIdArray = ProductIds.Split(',');
            // Same 100-id batching as the price-level method: for 100 ids this gives one full
            // step, and the remainder pass adds nothing.
            int noOfProductPulls = ProductIdArray.Length / 100;
            int remainingNoOfProductPulls = ProductIdArray.Length % 100;
            

            int i = 0;
            int n = 0;
            string strIds = "";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            string sql;

            for (int a = 0; a < noOfProductPulls; a++)
            {
                
                i = a * 100;
                n = i + 100;
                for (int b = i; b < n; b++)
                {
                    
                    strIds = strIds == "" ? ProductIdArray[b] : strIds + "," + ProductIdArray[b];
                }
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartProductsArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                // Full batches are named ProductsArchivingStep0, ProductsArchivingStep1 and so on,
                // by batch index.
                sqlAgentJob.CreateJobStep(job, sql, "ProductsArchivingStep" + a);
                strIds = string.Empty;
            }
            for (int a = n; a < n + remainingNoOfProductPulls; a++)
            {
                strIds = strIds == "" ? ProductIdArray[a] : strIds + "," + ProductIdArray[a];
            }
            if (strIds != string.Empty)
            {
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartProductsArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                // The tail batch takes the index after the last full batch; with 30 ids it is
                // ProductsArchivingStep0, because there were no full batches.
                sqlAgentJob.CreateJobStep(job, sql, "ProductsArchivingStep" + noOfProductPulls);
            }
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive SubscriptionTypes
        /// </summary>
        public void CreateSubscriptionTypesArchivingJob(object jobDate, object runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sitegroups, string SubscriptionTypeIDs)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            db.AddJobCrieteria(runId, "SubscriptionTypes", DateTime.Now, string.Empty, sitegroups);
            // jobDate is an object here, so it is converted before formatting, with the same null
            // and conversion behaviour as in the products method.
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            string[] SubscriptionTypeIDsArray = SubscriptionTypeIDs.Split(',');
            // Batches of 100 again: 101 ids give one full step and a one-id tail step named
            // SubscriptionTypesArchivingStep1.
            int noOfPulls = SubscriptionTypeIDsArray.Length / 100;
            int remainingNoOfPulls = SubscriptionTypeIDsArray.Length % 100;

            int i = 0;
            int n = 0;
            string strIds = "";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            string sql;

            for (int a = 0; a < noOfPulls; a++)
            {

                i = a * 100;
                n = i + 100;
                for (int b = i; b < n; b++)
                {

                    strIds = strIds == "" ? SubscriptionTypeIDsArray[b] : strIds + "," + SubscriptionTypeIDsArray[b];
                }
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartSubscriptionTypeArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                // The step name uses the batch index, not the ids, so names stay unique within one
                // call only.
                sqlAgentJob.CreateJobStep(job, sql, "SubscriptionTypesArchivingStep" + a);
                strIds = string.Empty;
            }
            for (int a = n; a < n + remainingNoOfPulls; a++)
            {
                strIds = strIds == "" ? SubscriptionTypeIDsArray[a] : strIds + "," + SubscriptionTypeIDsArray[a];
            }
            if (strIds != string.Empty)
            {
                sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartSubscriptionTypeArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sitegroups) + "','" + EscapeSqlLiteral(strIds) + "'";
                sqlAgentJob.CreateJobStep(job, sql, "SubscriptionTypesArchivingStep" + noOfPulls);
            }
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Pictures
        /// </summary>
        public void CreatePicturesArchivingJob(DateTime jobDate, TimeSpan runTime, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The history row is described by sitesDesc, while the procedure call and the step
            // name use sites.
            db.AddJobCrieteria(runId, "Pictures", DateTime.Now, string.Empty, sitesDesc);
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // Unlike the date-cutoff methods below, no older-than date is passed; the procedure
            // gets jobDate, runId, the end date and sites.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartPictureArchiving] '" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchivePictureStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Bookings
        /// </summary>
        public void CreateBookingArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthan, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The history row is dated with the olderthan cutoff here, where the batched methods
            // above use DateTime.Now.
            db.AddJobCrieteria(runId, "Bookings", olderthan, string.Empty, sitesDesc);
            string olderThanText = olderthan.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // Argument order for the procedure call is cutoff, job date, runId, selected end date,
            // then sites; the following methods keep the same order.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartBookingArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveBookingStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Attendance
        /// </summary>
        public void CreateAttendanceArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthan, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // Attendance follows the booking pattern: the history row uses the olderthan cutoff
            // and the sitesDesc description.
            db.AddJobCrieteria(runId, "Attendance", olderthan, string.Empty, sitesDesc);
            string olderThanText = olderthan.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // Only sites is escaped; the three dates are fixed-format text and runId is an
            // integer.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartAttendanceArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveAttendanceStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive EventLogs
        /// </summary>
        public void CreateEventLogArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The history label is "EventLog" (singular), which differs from the procedure and
            // step names.
            db.AddJobCrieteria(runId, "EventLog", olderthen, string.Empty, sitesDesc);
            string olderThanText = olderthen.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // The batch targets the same members database as every other method, whatever data
            // type is being archived.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartEventLogArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveEventLogStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Questionnaires
        /// </summary>
        public void CreateQuestionnairesArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The cutoff is recorded in history and passed to the procedure as the same formatted
            // value.
            db.AddJobCrieteria(runId, "Questionnaires", olderthen, string.Empty, sitesDesc);
            string olderThanText = olderthen.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // sites is escaped for the literal but used raw in the step name below.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartQuestionnairesArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveQuestionnairesStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Sales
        /// </summary>
        public void CreateSalesArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The history label is "SalesInvoice", while the procedure and step names say Sales.
            db.AddJobCrieteria(runId, "SalesInvoice", olderthen, string.Empty, sitesDesc);
            string olderThanText = olderthen.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // The call follows the cutoff-first parameter order shared by the booking, attendance,
            // event log and questionnaire methods.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartSalesArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveSalesStepFor" + sites);
        }

        /// <summary>
        /// This method creates DB Archiving Job to Archive Communications
        /// </summary>
        public void CreateCommunicationsArchivingJob(DateTime jobDate, TimeSpan runTime, DateTime olderthen, Job job, int runId, DateTime jobSelectedEndDateTime, string sites, string sitesDesc)
        {
            DBArchiveJobHistory db = new DBArchiveJobHistory();
            // The history label is "Communications", but the procedure called below is
            // MC_StartCorrespondenceArchiving.
            db.AddJobCrieteria(runId, "Communications", olderthen, string.Empty, sitesDesc);
            string olderThanText = olderthen.ToString("yyyy-MM-dd HH:mm:ss");
            string jobDateText = Convert.ToDateTime(jobDate).ToString("yyyy-MM-dd HH:mm:ss");
            string jobSelectedEndDateTimeText = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // The procedure name differs from the method and step names, so search for the
            // correspondence procedure when tracing this step in the database.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_StartCorrespondenceArchiving] '" + olderThanText + "','" + jobDateText + "'," + runId + ",'" + jobSelectedEndDateTimeText + "','" + EscapeSqlLiteral(sites) + "'";
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            // The step name uses the singular "Communication" followed by the raw sites text.
            sqlAgentJob.CreateJobStep(job, sql, "ArchiveCommunicationStepFor" + sites);
        }

        /// <summary>
        /// This method creates job for DBArchiving
        /// </summary>
        public Job CreateJob(string jobname)
        {
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            // The connection comes from the inherited CheckConnectionString. The returned Job is
            // the object that every step method and CreateJobSchedule then receive.
            Job job = sqlAgentJob.CreateJob(jobname, CheckConnectionString(), false, false);
            return job;
        }

        /// <summary>
        /// This method creates a one-time schedule for DBArchiving job
        /// </summary>
        public void CreateJobSchedule(Job job, DateTime jobStartDateTime, object o, FrequencyTypes oneTime)
        {
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            // The o and oneTime arguments are not read: the schedule always gets null and
            // FrequencyTypes.OneTime, starting at jobStartDateTime.
            sqlAgentJob.CreateJobSchedule(job, jobStartDateTime, null, FrequencyTypes.OneTime);
        }

        /// <summary>
        /// This method adds a step to the DB Archiving Job that updates the Job History status when the job is completed
        /// </summary>
        public void CreateUpdateJobHistoryStep(int runId, Job job)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string dbName = (string)reader.GetValue("databasename", typeof(string));
            // runId is the same value the archiving methods stored with AddJobCrieteria, which
            // links this step to those history rows.
            string sql = "Use " + QuoteDatabaseName(dbName + "_" + DBArchive.DatabasePrefix.Members.ToString()) + " EXECUTE [MC_UpdateJobHistory] " + runId;
            SQLDBAgentJobs sqlAgentJob = new SQLDBAgentJobs();
            // The step name is fixed, so calling this twice on one job adds two steps with the
            // same name.
            sqlAgentJob.CreateJobStep(job, sql, "UpdateJobHistoryStep");
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside a T-SQL string literal. A null
            // result concatenates as nothing, giving an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string QuoteDatabaseName(string name)
        {
            // Wraps the name as a T-SQL delimited identifier and doubles any closing bracket, so
            // a]b becomes [a]]b]. A null name yields [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
