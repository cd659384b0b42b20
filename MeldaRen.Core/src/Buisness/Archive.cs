/*
 * Turns archive requests for members, transactions and configuration data into a scheduled
 * database job. Callers first get a run id from GetNewRunID, then a job from CreateSQLJob, and
 * pass both to CreateArchivingJob. CreateArchivingJob sends each non-empty request list to its
 * per-type builder, which passes the work to DBArchive with the shared job and run id. Once the
 * builders have run, it gives the job a one-time schedule at the start time. The lists must not be
 * null, because their Count is read before any null check.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using Microsoft.SqlServer.Management.Smo.Agent;
using System.Configuration;

namespace MeldaRen.Core.Buisness
{
    public class Archive
    {
        #region Public Methods

        /// <summary>
        /// Creates a job history row only when at least one of the three lists has entries, and
        /// returns that row's id. If all three lists are empty, no row is written and 0 is
        /// returned, so callers can treat 0 as "nothing to archive".
        /// </summary>
        public int GetNewRunID(List<ArchiveMember> archiveMemberDataList,
                                                            List<ArchiveTransaction> archiveTransactionDataList,
                                                            List<ArchiveConfiguration> archiveConfigurationDataList,
                                                            DateTime jobStartDateTime,
                                                            DateTime jobSelectedEndDateTime,
                                                            string userId)
        {
            int runId = 0;
            if (archiveMemberDataList.Count > 0 ||
                archiveTransactionDataList.Count > 0 ||
                archiveConfigurationDataList.Count > 0)
            {
                var dbArchiveMember = new DBArchive();
                var dbJobHistory = new DBArchiveJobHistory();
                runId = dbJobHistory.AddJobHistory(userId, jobStartDateTime, jobSelectedEndDateTime);
            }
            return runId;
        }

        public Job CreateSQLJob(DateTime jobStartDateTime)
        {
            // The start time is turned into text with the current culture's default DateTime
            // format, so its exact form depends on the machine. Adding the current tick count
            // makes the names differ when two jobs share the same start time.
            string jobName = "ArchivingJob_" + jobStartDateTime + DateTime.Now.Ticks;
            var dbArchiveMember = new DBArchive();
            Job job = dbArchiveMember.CreateJob(jobName);
            return job;
        }


        /// <summary>
        /// The three lists are checked in a fixed order: members, then transactions, then
        /// configuration. Each builder gets the start time's TimeOfDay as its run time and the job
        /// it should act on. Sites go to the member and transaction builders, while the
        /// configuration builder gets site groups instead.
        /// </summary>
        public void CreateArchivingJob(List<ArchiveMember> archiveMemberDataList,
                                                            List<ArchiveTransaction> archiveTransactionDataList,
                                                            List<ArchiveConfiguration> archiveConfigurationDataList,
                                                            DateTime jobStartDateTime,
                                                            DateTime jobSelectedEndDateTime,
                                                            string userId,
                                                            string sites,Job job, int runId, string sitegroups, string sitesDesc, string statusDesc)
        {
            var dbArchiveMember = new DBArchive();

            if (archiveMemberDataList.Count > 0)
                CreateMembersArchivingJob(archiveMemberDataList, jobStartDateTime, jobStartDateTime.TimeOfDay, job, runId, jobSelectedEndDateTime, sites,sitesDesc, statusDesc);
            if (archiveTransactionDataList.Count > 0)
                 CreateTransactionArchivingJob(archiveTransactionDataList, jobStartDateTime, jobStartDateTime.TimeOfDay, job, runId, jobSelectedEndDateTime, sites,sitesDesc);
            if (archiveConfigurationDataList.Count > 0)
                CreateConfigurationArchivingJob(archiveConfigurationDataList, jobStartDateTime, jobStartDateTime.TimeOfDay, job, runId, jobSelectedEndDateTime, sites, sitegroups);

            // Scheduling comes after all the builder calls. A null job skips scheduling, and no
            // error is raised.
            if (job!=null)
            {
                // Runs once at jobStartDateTime, and null is passed for the end time.
                dbArchiveMember.CreateJobSchedule(job, jobStartDateTime, (DateTime?)null, FrequencyTypes.OneTime);
                  
            }
         
        }

        /// <summary>
        /// Passes the run id and job to DBArchive so the job's step is tied to that history run.
        /// </summary>
        public void AddUpdateJobHistoryStep(int runId, Job job)
        {
            var dbArchive = new DBArchive();
            dbArchive.CreateUpdateJobHistoryStep(runId, job);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the first list entry is read. Its cut-off date and status drive the whole member
        /// archive, so any later entries are ignored.
        /// </summary>
        private void CreateMembersArchivingJob(List<ArchiveMember> archiveMemberDataList, DateTime jobDate, TimeSpan runTime, Job job, int runId, DateTime jobSelectedEndDateTime,string sites,string sitesDesc,string statusDesc)
        {
            if (archiveMemberDataList != null && archiveMemberDataList.Count > 0)
            {
                // A null, empty or whitespace-only status skips the member archive completely. In
                // that case no criteria row is written and no database call is made.
                if (archiveMemberDataList[0].Status != null && archiveMemberDataList[0].Status.Trim() != "")
                {
                    var dbArchiveJobHistory = new DBArchiveJobHistory();
                    DateTime olderThen = archiveMemberDataList[0].Olderthen;
                    string status = archiveMemberDataList[0].Status;
                    // Records the criteria under the label "Member". It stores the readable status
                    // and site descriptions, not the raw status and site values that are passed to
                    // the job.
                    dbArchiveJobHistory.AddJobCrieteria(runId, "Member", olderThen, statusDesc, sitesDesc); 
                    string jobCreationDate;
                    string jobScheduledDate;
                    string criteriaMemberStatus;
                    // All three dates are formatted as year-month-day with 24-hour time and
                    // seconds. This fixed form keeps the text free of culture settings before it
                    // is handed to DBArchive.
                    jobCreationDate = olderThen.ToString("yyyy-MM-dd HH:mm:ss");
                    jobScheduledDate = jobDate.ToString("yyyy-MM-dd HH:mm:ss");

                    string jobSelectedEndDate = jobSelectedEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    criteriaMemberStatus = status;

                    AppSettingsReader appConfigReader = new AppSettingsReader();
                    // Reads the "databasename" entry from the application settings.
                    // AppSettingsReader throws if that key is missing, and the error happens after
                    // the criteria row has already been written.
                    string databaseName = (string)appConfigReader.GetValue("databasename", typeof(string));

                    DBArchive dbArchiveMember = new DBArchive();

                    dbArchiveMember.CreateMembersArchivingJob(databaseName, jobCreationDate, status, jobScheduledDate, runId, jobSelectedEndDate, sites, job);
                }
            }
        }

        /// <summary>
        /// Each list entry is handled on its own according to its Name. Names with no matching case
        /// are silently skipped, and a repeated name makes the same DBArchive call again.
        /// </summary>
        private void CreateTransactionArchivingJob(List<ArchiveTransaction> archiveTransactionDataList, DateTime jobDate, TimeSpan runTime, Job job, int runId, DateTime jobSelectedEndDateTime,string sites,string sitesDesc)
        {
            if (archiveTransactionDataList != null && archiveTransactionDataList.Count > 0)
            {
                var dbArchiveMember = new DBArchive();
                foreach (var tran in archiveTransactionDataList)
                {
                    switch (tran.Name)
                    {
                        case TransactionData.Pictures:
                            {
                                // Pictures is the only transaction kind that ignores the entry's
                                // Olderthen cut-off.
                                dbArchiveMember.CreatePicturesArchivingJob(jobDate, runTime, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.Bookings:
                            {
                                DateTime olderThenbookings = tran.Olderthen;
                            
                                dbArchiveMember.CreateBookingArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.Attendance:
                            {
                                DateTime olderThenbookings = tran.Olderthen;
                             
                                dbArchiveMember.CreateAttendanceArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.EventLog:
                            {
                                DateTime olderThenbookings = tran.Olderthen;
                              
                                dbArchiveMember.CreateEventLogArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.Questionnaires:
                            {
                                DateTime olderThenbookings = tran.Olderthen;
                                
                                dbArchiveMember.CreateQuestionnairesArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.Payments:
                            {
                                DateTime olderThenbookings = tran.Olderthen;
                               
                                // Payments entries go to the sales archiving call.
                                dbArchiveMember.CreateSalesArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }

                        case TransactionData.Communications:
                            {
                                DateTime olderThenbookings = tran.Olderthen;

                                dbArchiveMember.CreateCommunicationsArchivingJob(jobDate, runTime, olderThenbookings, job, runId, jobSelectedEndDateTime,sites,sitesDesc);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the transaction builder, but passes site groups instead of sites. Each kind
        /// also passes its own list of selected ids from the entry.
        /// </summary>
        public void CreateConfigurationArchivingJob(List<ArchiveConfiguration> archiveConfigurationDataList, DateTime jobDate, TimeSpan runTime, Job job, int runId, DateTime jobSelectedEndDateTime,string sites,string sitegroups)
        {
            if (archiveConfigurationDataList != null && archiveConfigurationDataList.Count > 0)
            {
                var dbArchiveMember = new DBArchive();

                foreach (var config in archiveConfigurationDataList)
                {
                    switch (config.Name)
                    {
                        case ConfigurationData.SubscriptionTypes:
                            {
                                DateTime olderThenSubscriptionTypes = config.Olderthen;

                                dbArchiveMember.CreateSubscriptionTypesArchivingJob(jobDate, runTime, olderThenSubscriptionTypes, job, runId, jobSelectedEndDateTime, sitegroups, config.SubscriptionTypeIds);
                                break;
                            }

                        case ConfigurationData.Products:
                            {
                                DateTime olderThenProducts = config.Olderthen;

                                dbArchiveMember.CreateProductsArchivingJob(jobDate, runTime, olderThenProducts, job, runId, jobSelectedEndDateTime, sitegroups, config.ProductIds);
                                break;
                            }

                        case ConfigurationData.PriceLevels:
                            {
                                DateTime olderThenPrices = config.Olderthen;
                               
                                dbArchiveMember.CreatePriceLevelsArchivingJob(jobDate, runTime, olderThenPrices, job, runId, jobSelectedEndDateTime, sitegroups, config.PriceLevelIds);
                                break;
                            }
                    }
                }
            }
        }
        #endregion
    }
}
