/*
 * Builds lists of Member objects from data-layer queries, and forwards member writes and
 * encryption job setup to the data layer. Each constructor runs one query on a new Data.Members
 * and wraps each returned MemberDetails in a Member. One constructor can also attach linked
 * members under the members it loaded. GetLinks and GetAssociatedMembers return new collections
 * and leave this one unchanged, while GetIDs flattens the list into ids.
 * CreateEncyptionBpmJobSchedule makes its calls in a fixed order, passing the id from one step
 * into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Derives from List&lt;Member&gt;, so callers use the loaded members directly as a list; the
    /// parameterless constructor leaves it empty.
    /// </summary>
    public class Members : List<Member>
    {
        public Members()
            : base()
        {
        }

        public Members(string emailAddress)
        {
            Data.Members members = new Data.Members();

            // Passes 0 as the second query argument and keeps the rows in the order they are
            // returned.
            foreach (MemberDetails member in members.GetMembersByEmail(emailAddress,0))
            {
                this.Add(new Member(member));
            }
        }

        public Members(int primaryMemberId, bool primaryMember)
        {
            // A false primaryMember returns before any query runs, so the list stays empty.
            if (!primaryMember) return;

            Data.Members members = new Data.Members();

            foreach (MemberDetails member in members.GetLinkedMembers(primaryMemberId))
            {
                this.Add(new Member(member));
            }
        }

        public Members(List<int> membersIds, bool includeLinkMemberDetails)
        {
            Data.Members members = new Data.Members();

            // The same comma-joined id string feeds both the member query and the linked-member
            // query below.
            string ids = membersIds.ToCommaSeparatedString();
            foreach (MemberDetails member in members.GetMembersOnIDs(ids))
            {
                this.Add(new Member(member));
            }

            if (includeLinkMemberDetails)
            {
                var linked = members.GetLinkedMembers(ids);
                foreach (var detailsLinked in linked)
                {
                    // Each linked record goes under the loaded member whose MemberId equals its
                    // LinkedTo; a record whose parent is not in this list is dropped.
                    var m = this.FirstOrDefault(s => s.MemberId == detailsLinked.LinkedTo);
                    if (m != null)
                    {
                        // Skips a linked member already present under that parent, so if linked
                        // member 9 comes back twice for parent 3, parent 3 holds it once.
                        if (m.LinkedMembers.FirstOrDefault(f => f.MemberId == detailsLinked.MemberId) == null)
                        {
                            m.LinkedMembers.Add(new Member(detailsLinked));
                        }
                    }
                }
            }
        }

        public Members(string[] memberIdList)
        {
            // The strings are joined as given, so {"3","7"} becomes "3,7" with no parsing or
            // trimming.
            string ids = string.Join(",", memberIdList);
            Data.Members members = new Data.Members();

            foreach (MemberDetails member in members.GetMembersOnIDs(ids))
            {
                this.Add(new Member(member));
            }
        }

        public Members(string id, string firstNames, string lastName)
        {
            Data.Members members = new Data.Members();

            foreach (MemberDetails member in members.GetMembersByDetails(id, firstNames, lastName))
            {
                this.Add(new Member(member));
            }
        }

        /// <summary>
        /// Builds and returns a separate collection; this instance's contents are neither read nor
        /// changed.
        /// </summary>
        public Members GetLinks(int  memberId)
        {
            Members m = new Members();

            Data.Members members = new Data.Members();

            foreach (MemberDetails member in members.GetLinks(memberId))
            {
                m.Add(new Member(member));
            }

            return m;
        }

        /// <summary>
        /// Like GetLinks, returns a new collection and does not touch this list.
        /// </summary>
        public Members GetAssociatedMembers(int memberId)
        {
            Members m = new Members();

            Data.Members members = new Data.Members();

            foreach (MemberDetails member in members.GetAssociatedMembers(memberId))
            {
                m.Add(new Member(member));
            }
            return m;
        }

        /// <summary>
        /// Returns only top-level ids, in list order; linked members are not included.
        /// </summary>
        public List<int> GetIDs()
        {
            var list = new List<int>();
            foreach (Member m in this)
            {
                list.Add(m.MemberId);
            }
            return list;
        }

        /// <summary>
        /// Top-level ids come first, then each member's linked ids in order; duplicates are kept,
        /// so member 3 linked to 7 with 7 also loaded gives [3, 7, 7].
        /// </summary>
        public List<int> GetIDs(bool includeLinkMembers)
        {
            List<int> list = this.Select(s => s.MemberId).ToList();

            if (list != null)
            {
                if (includeLinkMembers)
                {
                    foreach (Member m in this)
                    {
                        if (m.LinkedMembers != null)
                            list.AddRange(m.LinkedMembers.Select(s => s.MemberId).ToList<int>());
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A null list returns false without creating a data object; otherwise the data layer's
        /// result is returned as is.
        /// </summary>
        public bool AddMembers(List<MemberDetails> members)
        {
            if (members != null)
            {
                Data.Members memberData = new Data.Members();
                return memberData.AddMembers(members);
            }
            return false;
        }

        /// <summary>
        /// A null member returns null; otherwise the data layer's returned MemberDetails is passed
        /// back.
        /// </summary>
        public MemberDetails AddNewMember(MemberDetails member)
        {
            if (member != null)
            {
                Data.Members memberData = new Data.Members();
                return memberData.AddNewMember(member);
            }
            return null;
        }
        
        public bool CreateEncyptionBpmJobSchedule(int credentialType, DateTime scheduledDate, DateTime endDate,string site)
        {
            //remove any current Jobs
            Data.Members encryption = new Data.Members(Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            encryption.DeleteEncryptionJobs();

            //insert a new encryption job
            var credentialTypeSelected = credentialType == 0 ? Constants.Members.CredentialType.Site : Constants.Members.CredentialType.Member;
            
            // The config id is created first because both the BPM step and the schedule are keyed
            // on it.
            int? ConfigId = encryption.InsertEncryptionJobConfig();
            // Each insert reports failure as null; the method returns false at the first null, and
            // no later step runs.
            if (ConfigId == null)
            {
                return false;
            }

            // The step takes the end date and site, while the schedule below takes only the start
            // date.
            int? BpmStepId = encryption.InsertBpmEncryptionJobStep(credentialTypeSelected, (int)ConfigId, endDate, site);
            if (BpmStepId == null)
            {
                return false;
            }

            int? Schedule = encryption.AddEncryptionJobSchedule((int)ConfigId, scheduledDate);
            if (Schedule == null)
            {
                return false;
            }
            return true;
        }

        public EncryptionStats FetchEncryptionStats(string selectedSite)
        {
            // Stats are read through the Members database prefix, whereas job creation above uses
            // the Shared prefix.
            Data.Members members = new Data.Members(Data.BaseObjects.BaseDataObject.DatabasePrefix.Members);
            var EncryptionStats = members.CheckMembersEncryptionStats(selectedSite);
            return EncryptionStats;
        }

    }
}
