/*
 * Holds the member links for an id, loaded from the links database, and offers a member count, id
 * lists and a bulk insert. Loading wraps each returned MemberLinkDetails in a MemberLink through
 * that class's details constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.MemberLink;

namespace MeldaRen.Core.Buisness.MemberLink
{
    public class MemberLinks : List<MemberLink>
    {
        /// <summary>
        /// Sums the multipliers and counts any multiplier below 1 as 1, so multipliers 3, 0 and -2
        /// give 3 + 1 + 1 = 5. Links built from details keep Multiplier 1, so for a freshly loaded
        /// list this equals Count.
        /// </summary>
        public int MembersCount
        {
            get
            {
                int count = 0;
                foreach (var link in this)
                {
                    count += (link.Multiplier < 1) ? 1 : link.Multiplier;
                }

                return count;
            }
        }
        public MemberLinks()
        {
           
        }

        /// <summary>
        /// Loads links of every type.
        /// </summary>
        public MemberLinks(string id) : this(id, MeldaRen.Core.Constants.MemberLink.LinkType.All)
        {
            
        }
        public MemberLinks(string id, MeldaRen.Core.Constants.MemberLink.LinkType type)
        {
            GetLinks(id, type);
        }

        /// <summary>
        /// Stops at the first failed insert and returns false; links inserted before it are not
        /// undone here.
        /// </summary>
        public bool InsertAll(string mainLinkId)
        {
            foreach (var link in this)
            {
                if (!link.Insert(mainLinkId))
                    return false;
            }

            return true;
        }

        public List<string> GetLinksIdList()
        {
            return this.Select(link => link.LinkID).ToList();
        }

        public List<int> GetMemberIdList()
        {
            // Each LinkID must be numeric, because Convert.ToInt32 throws FormatException
            // otherwise; a null LinkID converts to 0.
            return this.Select(link => Convert.ToInt32(link.LinkID)).ToList();
        }


        private bool GetLinks(string id, MeldaRen.Core.Constants.MemberLink.LinkType type)
        {
            var data = new Data.MemberLinks(BaseDataObject.DatabasePrefix.Links);

            var dataList = data.GetLinks(id, type);

            foreach (var linkDetails in dataList)
            {
                Add(new MemberLink(linkDetails));
            }

            return true;
        }
    }
}
