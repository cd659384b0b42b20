/*
 * Runs the call-centre member search procedure with id, card, name and search-type filters. It
 * returns the matching rows wrapped in one Transport.MemberSearch. On success the list holds that
 * single wrapper. If reading the rows throws, the list is empty, because the wrapper is added only
 * after the loop. Such errors are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
	internal class MemberSearch : BaseDataObject
	{
		public MemberSearch()
		{
		}

		public List<Transport.MemberSearch> GetMembersDataList(MemberSearchOptions memberSearchOptions)
		{
			SetInputParameter("@p_MemberId", SqlDbType.Int, memberSearchOptions.MemberID);
			SetInputParameter("@p_CardId", SqlDbType.NVarChar, memberSearchOptions.CardID);
			SetInputParameter("@p_FirstName", SqlDbType.NVarChar, memberSearchOptions.FirstName);
			SetInputParameter("@p_LastName", SqlDbType.NVarChar, memberSearchOptions.LastName);
			SetInputParameter("@p_SearchMethod", SqlDbType.TinyInt, memberSearchOptions.SearchType);

			List<Transport.MemberSearch> retItem = new List<Transport.MemberSearch>();
			using (SqlDataReader sqldr = ExecuteStoredProc("GCUSP_CallCenterSearchMember"))
			{
				try
				{
					Transport.MemberSearch memberSearch = new Transport.MemberSearch();
					while (sqldr.Read())
					{
						memberSearch.Results.Add(GetItem(sqldr));
					}
					retItem.Add(memberSearch);
				}
				catch(Exception ex) { Errors.AppException.LogError("Error in GetMembersDataList", ex); }
			}
			return retItem;
		}

		private static MemberSearchItem GetItem(IDataRecord dr)
		{
            MemberSearchItem item = new MemberSearchItem
			{
				ID = Convert.ToString(dr["ID"]),
				CardID = Convert.ToString(dr["CardId"]),
				LastName = Convert.ToString(dr["LastName"]),
				FirstName = Convert.ToString(dr["FirstName"]),
				DOB = Convert.ToString(dr["DOB"]) == "12/30/1899" ? "" : Convert.ToString(dr["DOB"]),
				HomeTel = Convert.ToString(dr["HomeTel"])
			};
			return item;
		}

	}
}
