/*
 * Exposes archiving operations as thin pass-throughs: each call builds a fresh business or data
 * object (StatusesInfo, ProductInfo, Archive, DBArchiveJobHistory and others) and returns its
 * result, so no state is shared between calls. CreateArchivingJob is the one method that
 * coordinates several steps. It creates a SQL Server Agent job, obtains a run ID, hands both to
 * Archive to build the job, records history, and then fixes the completion actions of the job's
 * final step. The remaining methods read job history, exception run IDs and paged exception lists.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.HelperClasses
{
    public class ArchivingHelper
    {
        public List<StatusesInfo> GetAllExpiredStatuses()
        {
            var objStatusesInfo = new StatusesInfo();
            return objStatusesInfo.GetAllExpiredStatuses();
        }

        public List<ProductInfo> GetAllArchivableProducts()
        {
            var objProductInfo = new ProductInfo();
            return objProductInfo.GetArchivableProducts();
        }

        public List<SubscriptionTypeInfo> GetAllArchivableSubscriptionTypes()
        {
            var objSubscriptionTypeInfo = new SubscriptionTypeInfo();
            return objSubscriptionTypeInfo.GetAllArchivableSubscriptionTypes();
        }

        public List<PriceLevelsInfo> GetAllArchivablePriceLevels()
        {
            var objPriceLevelInfo = new PriceLevelsInfo();
            return objPriceLevelInfo.GetAllArchivablePriceLevels();
        }

        public List<Sites> GetAllSites()
        {
            var objSites = new Sites();
            return objSites.GetAllSites();
        }

        public List<SiteGroup> GetAllSiteGroups()
        {
            var objSiteGroup = new SiteGroup();
            return objSiteGroup.GetAllSiteGroups();
        }

        public List<ArchiveUser> GetAllArchiveJobUsers()
        {
            var objArchiveUser = new ArchiveUser();
            return objArchiveUser.GetAllArchiveUsers();
        }

        /// <summary>
        /// The order of calls matters here: the job object and the run ID must both exist before
        /// Archive.CreateArchivingJob receives them. The history entry and the last-step update run
        /// only after that call, so they act on the job as it has just built it.
        /// </summary>
        public void CreateArchivingJob(List<ArchiveMember> archiveMemberDataList, List<ArchiveTransaction> archiveTransactionDataList
                                        , List<ArchiveConfiguration> archiveConfigurationDataList, DateTime jobStartDateTime
                                        , DateTime jobSelectedEndDateTime, string userId, string sites, string sitegroups, string sitesDesc, string statusDesc)
        {
            var objArchive = new MeldaRen.Core.Buisness.Archive();

            //Get an updated Job Object by creating a new job and pass it to the data function to use this job for add/update in historyStep
            var job = new Microsoft.SqlServer.Management.Smo.Agent.Job();
            job = objArchive.CreateSQLJob(jobStartDateTime);
            
            // GetNewRunID receives the same lists, dates and user as the job itself. The returned
            // ID links the archiving data call with the history row written for this job.
            int runid = objArchive.GetNewRunID(archiveMemberDataList, archiveTransactionDataList
                                                        , archiveConfigurationDataList, jobStartDateTime
                                                        , jobSelectedEndDateTime, userId);

                objArchive.CreateArchivingJob(archiveMemberDataList, archiveTransactionDataList
                                                        , archiveConfigurationDataList, jobStartDateTime
                                                        , jobSelectedEndDateTime, userId, sites, job, runid
                                                        ,sitegroups,sitesDesc,statusDesc);
                //Entry in Job and JobStep table
                objArchive.AddUpdateJobHistoryStep(runid, job);
                // Runs last because it edits whichever step is last in the job at this point.
                UpdateLastJobStep(job);
            
        }
        private void UpdateLastJobStep(Microsoft.SqlServer.Management.Smo.Agent.Job job)
        {
            // Index Count - 1 picks the final step, so the job needs at least one step by now.
            Microsoft.SqlServer.Management.Smo.Agent.JobStep jbStep = job.JobSteps[job.JobSteps.Count - 1];
            // QuitWithSuccess and QuitWithFailure make the job end at this step with the matching
            // outcome instead of moving on to another step.
            jbStep.OnSuccessAction = Microsoft.SqlServer.Management.Smo.Agent.StepCompletionAction.QuitWithSuccess;
            jbStep.OnFailAction = Microsoft.SqlServer.Management.Smo.Agent.StepCompletionAction.QuitWithFailure;
            // Alter sends the changed step properties to the server; without it the actions stay
            // only in the local SMO object.
            jbStep.Alter();
        }

        public List<ArchiveJobHistory> GetAllJobHistory()
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetAllJobHistory();

        }

        public List<string> GetAllArchiveExceptionRunIds()
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetAllArchiveExceptionRunIds();
        }

        /// <summary>
        /// Returns the row count for one run, which goes together with the page-numbered fetch
        /// below when showing exceptions a page at a time.
        /// </summary>
        public int GetExceptionListDetailsCountByRunId(int runid)
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetExceptionListDetailsCountByRunId(runid);

        }

        public List<ArchiveExceptionList> GetExceptionListPagedData(int runId, int pageNumber)
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetExceptionListPagedData(runId, pageNumber);
        }

        public List<ArchiveJobHistory> GetJobHistory(DateTime startDate, DateTime endDate, string user, string successful)
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetJobHistory(startDate, endDate, user, successful);
        }

        public List<ArchiveJobHistory> GetJobHistoryWithExceptionList(DateTime startDate, DateTime endDate, string user, string runid)
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            // A null, empty or whitespace-only run ID, such as "  ", trims to "" and is replaced
            // by "0" before it reaches the data layer.
            if (runid == null || runid.Trim() == "")
            {
                runid = "0";
            }
            return objArchiveJobHistory.GetJobHistoryWithExceptionList(startDate, endDate, user, runid);
        }

        public List<ArchiveJobHistory> GetJobHistoryByRunIdWithExceptionList(int runid)
        {
            try
            {
                var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
                return objArchiveJobHistory.GetJobHistoryByRunIdWithExceptionList(runid);
            }
            catch (Exception ex)
            {
                // The error is logged with the method name, and the bare throw then rethrows the
                // same exception so callers still receive it with its original stack trace.
                AppException.LogError("Error in GetJobHistoryByRunIdWithExceptionList", ex);
                throw;
            }
        }
        public List<ArchiveJobHistory> GetAllJobHistoryExceptionList()
        {
            var objArchiveJobHistory = new MeldaRen.Core.Data.DBArchiveJobHistory();
            return objArchiveJobHistory.GetAllJobHistoryExceptionList();
        }

    }
}
