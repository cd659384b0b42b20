using System.Collections.Generic;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Business representation of subscription type
	/// </summary>
	public class SubsType
	{
		/// <summary>
		/// Returns List of subtype details for subtypeGroupId
		/// </summary>
		/// <param name="subTypeGroupId"></param>
		/// <param name="subTypeId"></param>
		/// <param name="pageNumber"></param>
		/// <param name="pageSize"></param>
		/// <param name="sortBy"></param>
		/// <param name="sortOrder"></param>
		/// <returns></returns>
		public List<SubType> GetSubsTypesWithPaging(string subTypeGroupId, string subTypeId, int pageNumber, int pageSize, int sortBy, int sortOrder)
		{
			// Each call creates its own Subscriptions instance; no state is kept between calls.
			Data.Subscriptions _subscription = new Data.Subscriptions();
			return _subscription.GetSubsTypesWithPaging(subTypeGroupId, subTypeId, pageNumber, pageSize, sortBy, sortOrder);
		}
		
		/// <summary>
		/// Returns count subtype details for subtypeGroupId
		/// </summary>
		/// <param name="subTypeGroupId"></param>
		/// <param name="subTypeId"></param>
		/// <returns></returns>
		public int GetSubsTypesCount(string subTypeGroupId, string subTypeId)
		{
			Data.Subscriptions _subscription = new Data.Subscriptions();
			return _subscription.GetSubsTypesCount(subTypeGroupId, subTypeId);
		}

		/// <summary>
		/// Gets the subtype from the database
		/// </summary>
		/// <param name="subTypeId"></param>
		/// <returns></returns>
		public SubType GetSubType(string subTypeId)
		{	
			SubType subType = null;
			Data.Subscriptions _subscription = new Data.Subscriptions();			
			// Asks for page 1 with page size 1, so at most the first matching subtype comes back.
			// The group filter is passed as null.
			List< SubType > subsTypes= _subscription.GetSubsTypesWithPaging(null, subTypeId, 1, 1, 1, 0);
			// Returns null rather than throwing when no subtype matches.
			if (subsTypes != null && subsTypes.Count > 0)
				subType = subsTypes[0];

			return subType;
		}

		/// <summary>
		/// Updates the SubType in the database
		/// </summary>
		/// <param name="subType"></param>
		public void UpdateSubType(SubType subType)
		{			
			Data.Subscriptions _subscription = new Data.Subscriptions();
			_subscription.UpdateSubsType(subType);
		}
	}
}
