/*
 * Wraps SQL Server Management Objects to create, schedule, start and delete SQL Server Agent jobs,
 * and to prepare a backup folder. Each method that takes a connection string builds its own Server
 * object; no connection is kept in a field. A caller creates a job with CreateJob and then adds
 * steps and schedules through the returned Job. A start time that is already past can be moved up
 * to the database's local time by the nested SQLAgentRequires class.
 */
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.SqlServer.Management.Smo.Agent;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    public class SQLDBAgentJobs
    {
        public SQLDBAgentJobs()
        {
        }

        /// <summary>
        /// deleteOnSuccess matters only when deleteJob is true: the job then deletes itself after a
        /// successful run, or after a failed run when false. Otherwise it is kept.
        /// </summary>
        public Job CreateJob(string name, string connectionString, bool deleteJob, bool deleteOnSuccess)
        {
            try
            {
                Server server = CreateServer(connectionString);
                // The Job is only a local object until job.Create below writes it to the server.
                Job job = new Job(server.JobServer, name);

                if (deleteJob)
                {
                    job.DeleteLevel = deleteOnSuccess ? CompletionAction.OnSuccess : CompletionAction.OnFailure;
                }
                else
                {
                    job.DeleteLevel = CompletionAction.Never;
                }

                job.Create();

                // You must add the job to at least one server before it can be run
                job.ApplyToTargetServer("(local)");

                return job;
            }
            catch (System.Exception e)
            {
                throw e;

            }
        }

        private Server CreateServer(string connectionString)
        {
            return new Server(new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(connectionString)));
        }

        /// <summary>
        /// Records LastRunDate before starting, then refreshes the job repeatedly, without pausing,
        /// until that value changes, so the call returns only after the agent records a new run.
        /// </summary>
        public void ExecuteLoadManagerJob(string jobName, string connectionString)
        {
            Job job = GetJob(jobName, connectionString);
            JobHistoryFilter historyFilter = new JobHistoryFilter();
            historyFilter.JobName = jobName;
            DateTime lastRunDate = job.LastRunDate;
            job.Start();
            while (lastRunDate == job.LastRunDate)
            {
                job.Refresh();
            }
        }

        private JobScheduleCollection<Job> GetJobSchedules(string jobName, string connectionString)
        {
            Job job = GetJob(jobName, connectionString);

            return job.JobSchedules;

        }

        /// <summary>
        /// Looks the job up by name on a freshly built Server each time; DeleteJob checks the
        /// result for null before dropping it.
        /// </summary>
        private Job GetJob(string name, string connectionString)
        {
            Server server = CreateServer(connectionString);
            JobServer s = server.JobServer;
            return s.Jobs[name];

        }

        public void CreateJobSchedule(Job job, DateTime jobStartDateTime, DateTime? jobEndDateTime, FrequencyTypes frequency)
        {
            CreateJobSchedule(job, jobStartDateTime, jobEndDateTime, frequency, false);
        }

        /// <summary>
        /// With ensureJobDateTime, a start already in the past is replaced by the database's
        /// current local time before the date and time of day are taken from it.
        /// </summary>
        public void CreateJobSchedule(Job job, DateTime jobStartDateTime, DateTime? jobEndDateTime, FrequencyTypes frequency, bool ensureJobDateTime)
        {
            JobSchedule taxSchedule = new JobSchedule(job, "Job_Schedule");

            if(ensureJobDateTime)
            {
                jobStartDateTime = EnsureJobDateTime(jobStartDateTime);
            }

            taxSchedule.FrequencyTypes = frequency;

            // Occurs once at specified time
            taxSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
            taxSchedule.FrequencySubDayInterval = 30;


            // Only hour, minute and second are kept, e.g. a start at 14:05:30.900 gives a start
            // time of day of 14:05:30.
            taxSchedule.ActiveStartTimeOfDay = GetTimeSpan(jobStartDateTime);

            // Without an end time, neither ActiveEndTimeOfDay nor FrequencyInterval is set here.
            if (jobEndDateTime.HasValue)
            {
                taxSchedule.ActiveEndTimeOfDay = GetTimeSpan((DateTime)jobEndDateTime);
                taxSchedule.FrequencyInterval = 1;

            }

            taxSchedule.ActiveStartDate = jobStartDateTime.Date;
            // Create the schedule.
            taxSchedule.Create();
        }

        public DateTime EnsureJobDateTime(DateTime jobDateTime)
        {
            SQLAgentRequires sqlAgentRequires = new SQLAgentRequires();

            return sqlAgentRequires.EnsureFutureDateTime(jobDateTime);
        }

        /// <summary>
        /// frequencyInterval is the weekday mask for a weekly schedule, kept also when an end time
        /// is supplied.
        /// </summary>
        public void CreateWeeklyJobSchedule(Job job, DateTime jobStartDateTime, DateTime? jobEndDateTime, int frequencyInterval)
        {
            // FrequencyRecurrenceFactor 1 makes the schedule recur every week on the days set in
            // frequencyInterval.
            JobSchedule weeklyTaxSchedule = new JobSchedule(job, "Weekly_Job_Schedule");
            weeklyTaxSchedule.FrequencyTypes = FrequencyTypes.Weekly;
            weeklyTaxSchedule.FrequencyInterval = frequencyInterval;
            weeklyTaxSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
            weeklyTaxSchedule.FrequencySubDayInterval = 0;
            weeklyTaxSchedule.FrequencyRecurrenceFactor = 1;
            weeklyTaxSchedule.ActiveStartDate = jobStartDateTime.Date;
            weeklyTaxSchedule.ActiveStartTimeOfDay = GetTimeSpan(jobStartDateTime);

            if (jobEndDateTime.HasValue)
            {
                weeklyTaxSchedule.ActiveEndTimeOfDay = GetTimeSpan((DateTime)jobEndDateTime);
            }

            // Create the schedule.
            weeklyTaxSchedule.Create();
        }

        /// <summary>
        /// This step ends the whole job with its own result, whereas the named overload below moves
        /// on to the next step whether it succeeds or fails.
        /// </summary>
        public void CreateJobStep(Job job, string command)
        {
            JobStep jobStep = new JobStep(job, "Job_Step");
            jobStep.Command = command;
            jobStep.OnSuccessAction = StepCompletionAction.QuitWithSuccess;
            jobStep.OnFailAction = StepCompletionAction.QuitWithFailure;
            // Add the job step.
            jobStep.Create();
        }

        internal void DeleteJob(string jobName, string connectionString)
        {
            Job job = GetJob(jobName, connectionString);
            
            if(job != null)
            {
                job.Drop(false);
            }

        }

        public void CreateJobStep(Job job, string command, string jobStepName)
        {
            // The name is cut to 120 characters before the step is built, so over-long names are
            // shortened rather than rejected.
            string legalJobStepName = GetLegalStepName(jobStepName);
            JobStep jobStep = new JobStep(job, legalJobStepName);
            jobStep.Command = command;
            jobStep.OnSuccessAction = StepCompletionAction.GoToNextStep;
            jobStep.OnFailAction = StepCompletionAction.GoToNextStep;
            // Add the job step.
            jobStep.Create();
        }

        /// <summary>
        /// A 150-character name keeps its first 120 characters, and shorter names pass unchanged; a
        /// null name throws when Length is read.
        /// </summary>
        internal string GetLegalStepName(string jobStepName)
        {
            string legalJobStepName = jobStepName;

            if (legalJobStepName.Length > 120) legalJobStepName = legalJobStepName.Substring(0, 120);

            return legalJobStepName;
        }

        private static TimeSpan GetTimeSpan(DateTime dateTime)
        {
            return new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        /// <summary>
        /// Creates the folder, then grants FullControl to each group in the user's domain whose
        /// name, written as domain\name, starts with machinename followed by \SQL. For example,
        /// with domain and machinename both HOST, group SQLAgentUsers becomes HOST\SQLAgentUsers
        /// and matches. Errors in the permission step are only written to the console; a failure to
        /// create the folder is not caught.
        /// </summary>
        public void CreateBackup(string filelocation, string machinename)
        {
            //
            // First create the directory if it doesn't already exist
            //
            var dirInfo = System.IO.Directory.CreateDirectory(filelocation);

            var dir = dirInfo.FullName;

            //
            // Now grant the users rights to save files there
            //
            SelectQuery sq = new SelectQuery("Win32_Group", "Domain='" + Environment.UserDomainName + "'");

            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(filelocation);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                var objSearcher = new ManagementObjectSearcher(sq);
                foreach (ManagementObject envVar in objSearcher.Get())
                {
                    var domainName = Environment.UserDomainName + @"\" + envVar["Name"];

                    if (domainName.StartsWith(machinename + "\\SQL"))
                        dSecurity.AddAccessRule(new FileSystemAccessRule(domainName, FileSystemRights.FullControl, AccessControlType.Allow));
                }

                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

        }

        private class SQLAgentRequires : BaseDataObject
        {
            public DateTime EnsureFutureDateTime(DateTime jobDateTime)
            {
                // Starts from the local machine clock, so a query that returns no rows still gives
                // a time; if several rows come back, the last one wins.
                DateTime dbNow = DateTime.Now;

                // IsSingleDatabase selects the schema holding the local-date function: Members
                // when true, dbo otherwise.
                String sqlQuery = IsSingleDatabase() ? "Members.SUDF_GetLocalDate()" : "dbo.SUDF_GetLocalDate()";
                System.Data.SqlClient.SqlDataReader reader = base.ExecuteCommand(string.Format("SELECT {0}", sqlQuery));

                while (reader.Read())
                {
                    dbNow = (DateTime)reader[0];
                }

                reader.Close();
             
                // A past time is moved up to the database's now, e.g. a 09:00 request made at 10:00
                // becomes 10:00.
                if (jobDateTime.CompareTo(dbNow) < 0) jobDateTime = dbNow;

                return jobDateTime;
            }
        }
    }
}
