/*
 * Runs a drop-down search stored procedure with a search term and a site list, and turns each
 * returned row into a SearchItem through GetItem. All rows are collected under one SearchDetails
 * group tagged as activities. DropDownSearch owns the data reader and disposes it through the
 * using block. A failure while reading is logged rather than thrown, so the caller gets the list
 * as built so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    class Search : BaseDataObject
    {
        #region Constructors

        #region Default ...

        public Search()
        { }

        #endregion

        #endregion

        #region Public methods

        public List<SearchDetails> DropDownSearch(string searchTerm, string sites)
        {
            // Both values are passed as sized NVarChar parameters; the site list travels as a
            // single string for the procedure to interpret.
            SetInputParameter("@SearchTerm", SqlDbType.NVarChar, 4000, searchTerm);
            SetInputParameter("@SiteIds", SqlDbType.NVarChar, 2000, sites);

            var ret = new List<SearchDetails>();

            using (var dr = ExecuteStoredProc("GCUSP_DropDownSearch"))
            {
                try
                {
                    // Every row lands in this one group, so the returned list holds at most one
                    // SearchDetails.
                    var activity = new SearchDetails {ResultType = ResultType.Activities};
                    

                    #region Activities

                    while (dr.Read())
                    {
                        activity.Results.Add(GetItem(dr));
                    }
                    // The group is added only after the loop finishes, so an exception mid-read
                    // leaves the returned list empty rather than partly filled.
                    ret.Add(activity);
                    

                    #endregion
                }
                catch (Exception ex)
                {
                    // The exception is swallowed here; callers cannot tell a failed search from
                    // one with no matches.
                    AppException.LogError("Error in DropDownSearch", ex);
                }
            }
            return ret;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Convert.ToString turns a DBNull column into an empty string, but Convert.ToInt32 throws
        /// on a DBNull Rank.
        /// </summary>
        private static SearchItem GetItem(IDataRecord dr)
        {
            var item = new SearchItem
                           {
                               Id = Convert.ToString(dr["Id"]),
                               Description = Convert.ToString(dr["Description"]),
                               SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"]),
                               Rank = Convert.ToInt32(dr["Rank"])
                           };

            return item;
        }

        #endregion
    }
}
