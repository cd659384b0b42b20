/*
 * Holds the restriction details for one link id as a list, loading them when constructed with an
 * id and inserting them under a main link id.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.MemberLink;

namespace MeldaRen.Core.Buisness.MemberLink
{
    public class MemberLinkRestrictions : List<MemberLinkRestrictionDetails>
    {
        public MemberLinkRestrictions()
        {
            
        }

        public MemberLinkRestrictions(string id)
        {
            // The success flag is discarded, so an id with no restrictions yields an empty list.
            GetRestrictions(id);
        }

        public bool Insert(string mainLinkID)
        {
            var data = new Data.MemberLinks(BaseDataObject.DatabasePrefix.Links);
            // ToList passes a snapshot of the current items rather than this list object itself.
            return data.InsertRestrictions(this.ToList(), mainLinkID);
        }

        private bool GetRestrictions(string id)
        {
            var data = new Data.MemberLinks(BaseDataObject.DatabasePrefix.Links);

            var dataList = data.GetRestrictions(id);

            // A null or empty result adds nothing and returns false.
            if (dataList == null || dataList.Count <= 0)
                return false;

            AddRange(dataList);

            return true;
        }
    }
}
