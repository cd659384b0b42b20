/*
 * Business wrappers over the Subscriptions class for subscription type groups: paging, counting,
 * updating, single lookups and add-on links. Each call opens its own Subscriptions instance in a
 * using block, so it is disposed before the method returns and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Buisness
{
    public class SubsTypeGroup
    {
        public List<MeldaRen.Core.Transport.SubsTypeGroup> GetSubsTypesWithPaging(String subTypeGroupId, int pageNumber, int pageSize, int sortBy, int sortOrder)
        {
            using(Subscriptions subscriptions = new Subscriptions())
            {
                return subscriptions.GetSubsTypeGroupsWithPaging(subTypeGroupId, pageNumber, pageSize, sortBy, sortOrder);
            }
        }

        public int GetSubsTypeGroupsCount(String subTypeGroupId)
        {
            using (Subscriptions subscriptions = new Subscriptions())
            {
                return subscriptions.GetSubsTypeGroupsCount(subTypeGroupId);
            }
        }

        public void UpdateSubTypeGroup(MeldaRen.Core.Transport.SubsTypeGroup subTypeGroup)
        {
            using (Subscriptions subscriptions = new Subscriptions())
            {
                // Only these fields of the transport object are passed on; ID picks the group to
                // update.
                subscriptions.UpdateSubsTypeGroup(subTypeGroup.ID, subTypeGroup.Description, subTypeGroup.SecondLanguageDescription, subTypeGroup.WebComments, subTypeGroup.WebCommentsSecondLanguage, subTypeGroup.NewMembershipEmailId, subTypeGroup.RenewMembershipEmailId);
            }
        }

        public MeldaRen.Core.Transport.SubsTypeGroup GetSubTypeGroup(String subTypeGroupId)
        {
            MeldaRen.Core.Transport.SubsTypeGroup subsTypeGroup = null;

            using (Subscriptions subscriptions = new Subscriptions())
            {
                // Reuses the paging query with page 1 of size 1 to fetch one group; a null or
                // empty list leaves the result null.
                List<MeldaRen.Core.Transport.SubsTypeGroup> groupList = subscriptions.GetSubsTypeGroupsWithPaging(subTypeGroupId, 1, 1, 1, 0);
                if(groupList != null && groupList.Count > 0)
                    subsTypeGroup = groupList[0];
            }

            return subsTypeGroup;
        }

        public List<MeldaRen.Core.Transport.SubsTypeGroup> GetAddOnGroupsForGroup(string groupId)
        {
            List<String> addOnIds;
            using (Subscriptions subscriptions = new Subscriptions())
            {
                // The ID list is read and the instance disposed before the per-ID lookups below,
                // each of which opens its own instance.
                addOnIds = subscriptions.GetAddOnSubsForGroup(groupId);                
            }

            List<MeldaRen.Core.Transport.SubsTypeGroup> addOnGroups = new List<MeldaRen.Core.Transport.SubsTypeGroup>();
            foreach (String id in addOnIds)
            {
                // One query per add-on ID; an ID with no matching group adds a null entry, so the
                // list length matches the ID count.
                addOnGroups.Add(this.GetSubTypeGroup(id));
            }

            return addOnGroups;
        }

        public void SaveAddOnGroupsForGroup(string groupId, List<string> addOns)
        {
            using (Subscriptions subscriptions = new Subscriptions())
            {
                subscriptions.SaveAddOnGroupsForGroup(groupId, addOns);
            }
        }
    }
}
