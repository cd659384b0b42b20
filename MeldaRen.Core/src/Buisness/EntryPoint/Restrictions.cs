/*
 * Loads an entry point's restriction records through an IRestrictionsData source and wraps each
 * one as a Restriction. Restriction copies the fields of an EntryPointRestrictions record in,
 * including its data state, and GetDetails copies them back out into a new record, so a
 * load-edit-save round trip keeps the state. Restrictions can be filled by site and prefix or by
 * entry point, and HasAny and GetAll filter it by restriction type. When no data source is given,
 * a MeldaRen.Core.Data.Restrictions instance is created instead.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class Restriction : BaseObjects.BaseBusinessObject
    {
        private string _id;
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _entrypointID;
        public string EntrypointID
        {
            get { return _entrypointID; }
            set { _entrypointID = value; }
        }

        private RestrictionType _type;
        public RestrictionType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private EntrypointResponse _response;
        public EntrypointResponse Response
        {
            get { return _response; }
            set { _response = value; }
        }

        public Restriction() : base() { }
        public Restriction(string connectionString) : base(connectionString) { }

        public Restriction(EntryPointRestrictions details) : base()
        {
            SetDetails(details);
        }

        public override string ToString()
        {
            return string.Format("[{0}({1})]: {2}", _id, _type, _response);
        }

        private void SetDetails(EntryPointRestrictions details)
        {
            this._id = details.RestrictionId;
            this._entrypointID = details.EntryPointId;
            this._response = details.RestrictionInd;
            this._type = details.RestrictionType;
            // Keeps the incoming data state. GetDetails reports the current state.
            this._dataState = details.DataState;
        }

        public EntryPointRestrictions GetDetails()
        {
            // Returns a new record on each call, so changes to it do not flow back into this
            // object unless a new Restriction is built from it.
            EntryPointRestrictions details = new EntryPointRestrictions();

            details.RestrictionId = this._id;
            details.EntryPointId = this._entrypointID;
            details.RestrictionInd = this._response;
            details.RestrictionType = this._type;
            details.DataState = this._dataState;

            return details;
        }
    }

    public class Restrictions : List<Restriction>
    {
        #region data access properties

        /// <summary>
        /// Connection settings used only by GetRestrictionsData: when _serverName is null it
        /// creates the parameterless data access, otherwise it passes these values.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private IRestrictionsData RestrictionsData;

        #endregion

        /// <summary>
        /// Creates a list of restrictions
        /// </summary>
        /// <param name="restrictionsData">Restrictions data access</param>
        public Restrictions(IRestrictionsData restrictionsData)
            : base()
        {
            RestrictionsData = restrictionsData;
        }

        /// <summary>
        /// Creates a list of restrictions
        /// </summary>
        /// <param name="siteID">The site ID</param>
        /// <param name="entryPointPrefix">The restriction type prefix (optional)</param>
        /// <param name="restrictionsData">Restrictions data access</param>
        public Restrictions(string siteID, string entryPointPrefix, IRestrictionsData restrictionsData)
            : base()
        {
            RestrictionsData = restrictionsData;

            // The fallback instance stays local here and RestrictionsData itself stays null, so
            // GetAll later passes null on and GetRestrictionsData creates a fresh instance.
            IRestrictionsData restrictionsDataAccess = (RestrictionsData ?? new MeldaRen.Core.Data.Restrictions());

            foreach (EntryPointRestrictions item in restrictionsDataAccess.GetRestrictions(siteID, entryPointPrefix))
            {
                this.Add(new Restriction(item));
            }
        }

        /// <summary>
        /// Creates a list of restrictions
        /// </summary>
        /// <param name="entryPointId">Entry point ID</param>
        /// <param name="restrictionsData">Restrictions data access</param>
        public Restrictions(string entryPointId, IRestrictionsData restrictionsData)
            : base()
        {
            RestrictionsData = restrictionsData;

            // Note: If RestrictionsData == null, this indicates we want to run using the "built-in" RestrictionsData instance
            IRestrictionsData restrictionsDataAccess = GetRestrictionsData();

            foreach (var item in restrictionsDataAccess.GetRestrictions(entryPointId))
            {
                this.Add(new Restriction(item));
            }
        }

        public bool HasAny(RestrictionType restrictionType)
        {
            // Counts every match before comparing with zero, so it scans the whole list even after
            // the first hit.
            return (this.Where(res => res.Type.Equals(restrictionType)).Count() > 0);
        }

        public Restrictions GetAll(RestrictionType restrictionType)
        {
            // The result shares this list's data source and holds the same Restriction objects, so
            // edits to them show in both lists.
            Restrictions restList = new Restrictions(RestrictionsData);

            restList.AddRange(this.Where(restrictionCheck => restrictionCheck.Type.Equals(restrictionType)));

            return restList;
        }

        public IRestrictionsData GetRestrictionsData()
        {
            // Creates the source once and caches it in RestrictionsData, so any later call returns
            // the same instance.
            RestrictionsData = (RestrictionsData ?? (_serverName == null
                                                         ? new MeldaRen.Core.Data.Restrictions()
                                                         : new MeldaRen.Core.Data.Restrictions(_dbName, _serverName, _userId,
                                                                                                _password,
                                                                                                _useTrustedSecurity,
                                                                                                _applicationName)));
            return RestrictionsData;
        }
    }
}
