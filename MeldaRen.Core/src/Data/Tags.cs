/*
 * Fetches tag data as DataTables, each method passing its string arguments as NVarChar parameters
 * to a different stored procedure and returning the table unchanged. The three lookups narrow step
 * by step: tag group and site; then also site group and SubTypeId; then also
 * SubscriptionTypeGroupID. Tags declares no constructor, so it is created through BaseDataObject's
 * parameterless constructor.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using System.Data;
using System.Data.SqlClient;
namespace MeldaRen.Core.Data
{
    internal class Tags : BaseDataObject
    {
        /// <summary>
        /// returns list of associated tading groups 
        /// </summary>
        /// <param name="TagGroupId"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public DataTable GetTagGroupsTags(string TagGroupId, string siteID)
        {
            ResetParameters();
            SetInputParameter("@TagGroupid", SqlDbType.NVarChar, TagGroupId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            DataTable dtTags = ExecuteDataTable("GCUSP_GetTagGroupsTags", CommandType.StoredProcedure);
            return dtTags;
        }

        /// <summary>
        /// Returns List for tags
        /// </summary>
        /// <param name="TagGroupId"></param>
        /// <param name="SubTypeId"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public DataTable GetTagsBySubTypeID(string TagGroupId, string SiteGroupID, string SubTypeId, string siteID)
        {
            // No argument is checked or converted here, so a non-numeric id reaches the procedure
            // as plain text.
            ResetParameters();
            SetInputParameter("@TagGroupid", SqlDbType.NVarChar, TagGroupId);
            SetInputParameter("@SiteGroupID", SqlDbType.NVarChar, SiteGroupID);
            SetInputParameter("@subTypeId", SqlDbType.NVarChar, SubTypeId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            DataTable dtTags = ExecuteDataTable("GCUSP_GetTagsBySubTypeID", CommandType.StoredProcedure);
            return dtTags;
        }

        /// <summary>
        /// Returns List for tags
        /// </summary>
        /// <param name="TagGroupId"></param>
        /// <param name="SubTypeId"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public DataTable GetTagsBySubTypeGroupID(string TagGroupId, string SiteGroupID, string SubTypeId, string SubscriptionTypeGroupID, string siteID)
        {
            // Same as GetTagsBySubTypeID with the extra @SubscriptionTypeGroupID filter added.
            ResetParameters();
            SetInputParameter("@TagGroupid", SqlDbType.NVarChar, TagGroupId);
            SetInputParameter("@SiteGroupID", SqlDbType.NVarChar, SiteGroupID);
            SetInputParameter("@subTypeId", SqlDbType.NVarChar, SubTypeId);
            SetInputParameter("@SubscriptionTypeGroupID", SqlDbType.NVarChar, SubscriptionTypeGroupID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            DataTable dtTags = ExecuteDataTable("GCUSP_GetTagsBySubTypeGroupID", CommandType.StoredProcedure);
            return dtTags;
        }
    }
}
