/*
 * Checks an optional member against several entry points over one date range, and reports for each
 * entry point its overall status and the infringements that were triggered. The constructor stores
 * the system type, the stop-on-first-deny flag and the database connection parts. The Get...Data
 * methods create the data access objects on first use and cache them in internal fields, so every
 * entry point checked through one helper shares the same data objects. When no database name was
 * given, each data class is built with its parameterless constructor instead of the connection
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class EntryPointHelper
    {
        internal SystemTypes _systemType;
        /// <summary>
        /// Passed unchanged to every CheckEntryPointDateRange call made by this helper.
        /// </summary>
        internal bool _exitOnFirstDeny = false;
        /// <summary>
        /// A null database name selects the parameterless data class constructors; any other value,
        /// even an empty string, selects the six-argument ones.
        /// </summary>
        internal string _dbName = null;
        internal string _serverName = null;
        internal string _userId = null;
        internal string _password = null;
        internal bool _useTrustedSecurity = false;
        internal string _applicationName = null;
        /// <summary>
        /// These are internal and assignable, so code in the same assembly can supply its own data
        /// objects before the first check; each getter creates an object only while its field is
        /// still null.
        /// </summary>
        internal ICorrespondencesData CorrespondencesData = null;
        internal ISaleInvoicesData SaleInvoicesData = null;
        internal IRestrictionsData RestrictionsData = null;
        internal IEntryPointsData EntryPointsData = null;
        internal IMembersData MembersData = null;
        internal ISubscriptionData SubscriptionData = null;

        public EntryPointHelper(
            SystemTypes systemType,
            bool exitOnFirstDeny,
            string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
        {
            _systemType = systemType;
            _exitOnFirstDeny = exitOnFirstDeny;
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Returns one result per id in entryPointIds, in the same order; a repeated id is checked
        /// and reported again.
        /// </summary>
        public List<EntryPointResponseWithDate> GetEntryPointResponeDateRange(
            int? memberId,
            string[] entryPointIds,
            List<EntrypointInfringementResponseType> infringementsToCheck,
            DateTime startDateTime, DateTime endDateTime,
            bool recordAttendance = false
        )
        {
            List<EntryPointResponseWithDate> entryPointResponseWithDate = new List<EntryPointResponseWithDate>();
            
            // Asking for attendance recording fails at once, before any validation or data access.
            if(recordAttendance)
                throw new NotImplementedException("Record attendance not implemented. Sam asked for this but don't know if we need it yet.");

            if(!IsValidMemberId(memberId))
                throw new Exception(String.Format("Invalid memberId {0}", memberId));
            
            string message;
            if(!IsValidEntryPointId(entryPointIds, out message))
                throw new Exception(message);
            
            if(!IsValidDateRange(startDateTime, endDateTime))
                throw new Exception(String.Format("Invalid date range from {0} to {1}", startDateTime, endDateTime ));

            foreach (var entryPointId in entryPointIds)
            {
                Member member = null;
                // A new Member is loaded for every entry point in the loop; with no memberId the
                // check runs with a null member.
                if(memberId.HasValue)
                    member = new Member(GetMembersData(), GetSubscriptionData(), memberId.Value);
                
                // Each id gets a fresh EntryPoints object, so responses and status from one id do
                // not carry over into the next.
                Core.Buisness.EntryPoint.EntryPoints entryPoints = new EntryPoints(entryPointId, GetEntryPointsData(), GetRestrictionsData(), GetSaleInvoicesData(), GetMembersData(), GetCorrespondencesData(), GetSubscriptionData());
                entryPoints.InfringementIgnoreList = GetInfringementIgnoreList(infringementsToCheck);
                entryPoints.RestrictionIgnoreList = GetRestrictionIgnoreList(infringementsToCheck);
                
                // Passes true as the fourth argument, along with the helper's stored system type
                // and stop-on-first-deny flag; the Responses and EntryStatus read below are filled
                // in by this call.
                entryPoints.CheckEntryPointDateRange(member, startDateTime, endDateTime, true, _systemType, _exitOnFirstDeny);
            
                List<EntrypointInfringementResponseType> triggeredInfringements = new List<EntrypointInfringementResponseType>();
                foreach(var responses in entryPoints.Responses)
                {
                    // A response counts as triggered only when ApplyInfringement is true (not null
                    // or false) and Response is non-zero; a response with ApplyInfringement true
                    // and Response 0 is left out.
                    if (((responses.ApplyInfringement != null) && (bool)responses.ApplyInfringement) && (responses.Response != 0))
                    {
                        triggeredInfringements.Add(responses.Type);
                    }
                }

                // The result echoes the requested range and member id, which may be null, rather
                // than any dates produced by the check.
                entryPointResponseWithDate.Add(new EntryPointResponseWithDate()
                    {
                        EntryPointId = entryPointId, 
                        EntrypointResponse = entryPoints.EntryStatus, 
                        EntrypointInfringementResponseTypes = triggeredInfringements, 
                        FromDateTime = startDateTime, 
                        MemberId = memberId,
                        ToDateTime = endDateTime
                    });
            }

            return entryPointResponseWithDate;
        }

        /// <summary>
        /// Creates the correspondences data object on first use and returns the cached one
        /// afterwards; the other Get...Data methods follow the same pattern for their own
        /// interfaces.
        /// </summary>
        internal ICorrespondencesData GetCorrespondencesData()
        {
            if (CorrespondencesData == null)
            {
                CorrespondencesData = (_dbName == null) ?
                    new Core.Data.Correspondences()
                    : new Core.Data.Correspondences(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return CorrespondencesData;
        }

        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            if (SaleInvoicesData == null)
            {
                SaleInvoicesData = (_dbName == null) ?
                    new Core.Data.SaleInvoices()
                    : new Core.Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return SaleInvoicesData;
        }

        internal IRestrictionsData GetRestrictionsData()
        {
            if (RestrictionsData == null)
            {
                RestrictionsData = (_dbName == null) ?
                    new Core.Data.Restrictions()
                        : new Core.Data.Restrictions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return RestrictionsData;
        }

        internal IEntryPointsData GetEntryPointsData()
        {
            if (EntryPointsData == null)
            {
                EntryPointsData = (_dbName == null) ?
                    new Core.Data.EntryPoints()
                        : new Core.Data.EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return EntryPointsData;
        }

        internal IMembersData GetMembersData()
        {
            if (MembersData == null)
            {
                MembersData = (_dbName == null) ?
                    new Core.Data.Members()
                        : new Core.Data.Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return MembersData;
        }

        internal ISubscriptionData GetSubscriptionData()
        {
            if (SubscriptionData == null)
            {
                SubscriptionData = (_dbName == null) ?
                    new Core.Data.Subscriptions()
                        : new Core.Data.Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return SubscriptionData;
        }



        private RestrictionIgnores GetRestrictionIgnoreList(List<EntrypointInfringementResponseType> infringementsToCheck) { return new RestrictionIgnores(); }
        private InfringementIgnores GetInfringementIgnoreList(List<EntrypointInfringementResponseType> infringementsToCheck) { return new InfringementIgnores(); }
        private bool IsValidDateRange(DateTime startDateTime, DateTime endDateTime) { return true; }
        private bool IsValidEntryPointId(string[] entryPointIds, out string errorMessage) { errorMessage = null; return true; }
        private bool IsValidMemberId(int? memberId) { return true; }
    }
}
