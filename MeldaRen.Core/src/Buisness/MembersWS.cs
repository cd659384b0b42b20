/*
 * Turns member rows from the Data.Members service into business objects. MembersWS is itself a
 * list of Member: MemberRelationList and MemberSearch each clear it and refill it with one page of
 * rows, and the full match count comes back through totalCount, so each call replaces whatever the
 * previous call left. MemberRelations works differently. It returns a fresh list of MemberRelation
 * objects and leaves the inherited list untouched. When no single relation type is asked for, it
 * merges two result tables so that a member found in both gets a combined status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using System.Web.Services;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
  public class MembersWS : List<LoyaltyLink.BusinessObjects.Member>, IMemberRelations
    {
        public MembersWS()
        {
        }



        /// <summary>
        /// Fetches one page of the member's relations. The page position and size come from
        /// rowIndex and maxPageCount, and sort sets the order; all three are passed to the data
        /// layer unchanged, and totalCount is filled there too.
        /// </summary>
        public void MemberRelationList(int memberId, string sort, int rowIndex, int maxPageCount,
            out int totalCount)
        {
            var membersDataService = new Data.Members();
            var members=membersDataService.GetMemberRelationList(memberId, sort, rowIndex, maxPageCount, out totalCount);
            // The list is cleared only after the query returns, so a failing query leaves the
            // earlier contents in place.
            Clear();
            // Each row maps to a Member. ID must hold a value, because Convert.ToInt32 throws on
            // DBNull, while DBNull text columns become empty strings. A missing LastEditDate
            // column and any DBNull date both pass null to Convert.ToDateTime, which yields
            // DateTime.MinValue, so callers see MinValue rather than a null date.
            foreach(var member in members.Rows.Cast<DataRow>().Select(row=> new LoyaltyLink.BusinessObjects.Member()
            {
                Id = Convert.ToInt32(row["ID"]),
                HomeContactDetails = new HomeContactDetails()
                                         {
                                             HomeTelephone = Convert.ToString(row["HomeTelephone"]),
                                             HomeEmail = Convert.ToString(row["HomeEmail"]),
                                             MobileTelephone = Convert.ToString(row["MobileTelephone"])
                                         },
                                         FirstNames = Convert.ToString(row["FirstNames"]),
                                         LastName = Convert.ToString(row["LastName"]),
                                         StatusID = Convert.ToString(row["StatusId"]),
                                         LastEditDate = row.Table.Columns.Contains("LastEditDate")
                                                            ? Convert.ToDateTime((row["LastEditDate"] is DBNull)
                                                                                     ? null
                                                                                     : row["LastEditDate"])
                                                            : Convert.ToDateTime(null),
                                         BirthDate = Convert.ToDateTime((row["BirthDate"] is DBNull)
                                                          ? null
                                                          : row["BirthDate"]),
                                         PreferredSiteID = Convert.ToString(row["PreferredSiteID"])
                                     }))
            {
               Add(member);
            }
        }

        /// <summary>
        /// Uses the same paging contract as MemberRelationList, but the rows come from a search on
        /// the given contact and identity criteria. How blank or zero criteria are treated is
        /// decided by the data layer.
        /// </summary>
        public void MemberSearch(string firstName, string lastName, string emailAddress, string homeTelephone,
           string mobileTelephone, string workTelephone, string postcode, int memberId, DateTime birthDate,
           string sort, int rowIndex, int maxPageCount, out int totalCount)
        {
            var membersDataService = new Data.Members();
            var members = membersDataService.GetMemberSearch(firstName, lastName, emailAddress, homeTelephone,
           mobileTelephone, workTelephone, postcode, memberId, birthDate,
           sort, rowIndex, maxPageCount, out totalCount);
            // As above, the list is emptied only once the search has returned.
            Clear();
            // Maps the same fields as MemberRelationList, plus SiteID, home postcode and work
            // telephone. A DBNull BirthDate again becomes DateTime.MinValue.
            foreach (var member in members.Rows.Cast<DataRow>().Select(row => new LoyaltyLink.BusinessObjects.Member()
            {
                Id = Convert.ToInt32(row["ID"]),
                SiteID = Convert.ToString(row["SiteId"]),
                HomeContactDetails = new HomeContactDetails()
                {
                    HomeTelephone = Convert.ToString(row["HomeTelephone"]),
                    HomeEmail = Convert.ToString(row["HomeEmail"]),
                    HomePostCode = Convert.ToString(row["HomePostcode"]),
                    MobileTelephone = Convert.ToString(row["MobileTelephone"])
                },
                WorkContactDetails=new WorkContactDetails () { 
                WorkTelephone = Convert.ToString(row["WorkTelephone"])
                },
                FirstNames = Convert.ToString(row["FirstNames"]),
                LastName = Convert.ToString(row["LastName"]),
                StatusID = Convert.ToString(row["StatusId"]),
                LastEditDate = row.Table.Columns.Contains("LastEditDate")
                                   ? Convert.ToDateTime((row["LastEditDate"] is DBNull)
                                                            ? null
                                                            : row["LastEditDate"])
                                   : Convert.ToDateTime(null),
                BirthDate = Convert.ToDateTime((row["BirthDate"] is DBNull)
                                 ? null
                                 : row["BirthDate"]),
                PreferredSiteID = Convert.ToString(row["PreferredSiteID"])
            }))
            {
                Add(member);
            }
        }

        /// <summary>
        /// Returns a new list and neither reads nor changes the MembersWS list itself. relationType
        /// picks the query: MemberLinks excludes corporates, None merges everything, and any other
        /// value returns only corporates.
        /// </summary>
        public List<MeldaRen.Core.Transport.ResultObjects.MemberRelation> MemberRelations(int memberId, Transport.RelationTypes relationType)
        {
            // One row converter serves all three queries. StatusId is read as a 16-bit integer and
            // cast to RelationStatus, and the two indicator columns read DBNull as 0, which means
            // false.
            Func<DataRow, MeldaRen.Core.Transport.ResultObjects.MemberRelation>  ConvertRowToMember =
              (row) => new MeldaRen.Core.Transport.ResultObjects.MemberRelation
              {
                  MemberId = Convert.ToInt32(row["ID"]),
                  HomeTelephone = Convert.ToString(row["HomeTelephone"]),
                  HomeEmail = Convert.ToString(row["HomeEmail"]),
                  MobileTelephone = Convert.ToString(row["MobileTelephone"]),
                  FirstNames = Convert.ToString(row["FirstNames"]),
                  LastName = Convert.ToString(row["LastName"]),
                  RelationStatus = (RelationStatus)Convert.ToInt16(row["StatusId"]),
                  BirthDate = Convert.ToDateTime((row["BirthDate"] is DBNull)
                                    ? null
                                    : row["BirthDate"]),
                  PreferredSiteID = Convert.ToString(row["PreferredSiteID"]),
                  CanBookForOthersInd = Convert.ToBoolean((row["CanBookForOthersInd"] is DBNull)
                                    ? 0
                                    : row["CanBookForOthersInd"]),
                  BlockLinkedBookingsInd = Convert.ToBoolean((row["BlockLinkedBookingsInd"] is DBNull)
                                    ? 0
                                    : row["BlockLinkedBookingsInd"])
              };

            var membersDataService = new Data.Members();
            List<MeldaRen.Core.Transport.ResultObjects.MemberRelation> members = new List<MeldaRen.Core.Transport.ResultObjects.MemberRelation>();
            if(relationType != RelationTypes.None)
            {
                DataTable memberLinks = null;
                // Only MemberLinks takes this branch, so every other non-None value falls through
                // to the corporate-only query.
                if (relationType == RelationTypes.MemberLinks)
                    memberLinks = membersDataService.GetMemberRelationListExcludeCorporates(memberId);
                else
                    memberLinks = membersDataService.GetMemberRelationListOnlyCorporates(memberId);

                foreach (
                    MeldaRen.Core.Transport.ResultObjects.MemberRelation member in
                        memberLinks.Rows.Cast<DataRow>().Select(row => ConvertRowToMember(row)))
                {
                    members.Add(member);
                }
                return members;
            }

            
            // Reached only for RelationTypes.None. GetMemberRelationListAll returns a DataSet: its
            // first table is taken as it is, and its second table is merged into the result by
            // MemberId.
            DataSet memberRelations = null;
            {
                memberRelations = membersDataService.GetMemberRelationListAll(memberId);

                foreach (
                    MeldaRen.Core.Transport.ResultObjects.MemberRelation member in
                        memberRelations.Tables[0].Rows.Cast<DataRow>().Select(row => ConvertRowToMember(row)))
                {
                    members.Add(member);
                }

                //Status could have existed as a primary member as well
                foreach (MeldaRen.Core.Transport.ResultObjects.MemberRelation memberWS in memberRelations.Tables[1].Rows.Cast<DataRow>().Select(row => ConvertRowToMember(row)))
                {
                    // Only the first entry with the same MemberId is considered, so any duplicates
                    // already in the list keep their own status.
                    MeldaRen.Core.Transport.ResultObjects.MemberRelation memberRelation = members.FirstOrDefault(p => p.MemberId == memberWS.MemberId);
                    
                    if (memberRelation != null)
                    {
                        // The second table's status is OR-ed onto the existing one only when the
                        // existing status is exactly PrimaryMember, LinkedMember or
                        // CoLinkedMember. Any other value, including one already combined by an
                        // earlier row, is left unchanged. For example, a member first seen as
                        // LinkedMember and then found in the second table as PrimaryMember ends as
                        // LinkedMember | PrimaryMember.
                        switch (memberRelation.RelationStatus)
                        {
                            case RelationStatus.PrimaryMember:
                                memberRelation.RelationStatus = RelationStatus.PrimaryMember | memberWS.RelationStatus;
                                break;
                            case RelationStatus.LinkedMember:
                                memberRelation.RelationStatus = RelationStatus.LinkedMember | memberWS.RelationStatus;
                                break;
                            case RelationStatus.CoLinkedMember:
                                memberRelation.RelationStatus = RelationStatus.CoLinkedMember | memberWS.RelationStatus;
                                break;
                        }
                    }
                    else
                    {
                        // A member found only in the second table is appended with its own status.
                        members.Add(memberWS);
                    }
                }
            }
            return members;
        }
    }
}
