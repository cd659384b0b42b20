/*
 * Represents a member's link record, with an ID, a status, restrictions and a set of related
 * links, stored under the Links database prefix. Reset supplies defaults before anything else
 * runs. The (linkID, load) constructor can then fetch the record. Load fills the restrictions and
 * related links from their own ID-taking constructors only when retrieval reports Loaded. Insert
 * writes the base row first and may then write the details. RemoveLink and AcceptLink act only on
 * IDs already present in RelatedLinks.
 */
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.MemberLink;

namespace MeldaRen.Core.Buisness.MemberLink
{
    public class MemberLinkBase : BaseBusinessObject
    {
        /// <summary>
        /// Backing field for SelectedLinks. It is public, so code that assigns it directly skips
        /// the lazy creation in the getter.
        /// </summary>
        public MemberLinks _selectedLinks;
        
        public string ID { get; set; }
        public Constants.MemberLink.MemberLinkStatus MemberStatus { get; set; }
        public MemberLinkRestrictions Restrictions { get; set; }
        public MemberLinks RelatedLinks { get; set; }

        public MemberLinks SelectedLinks
        {
            get
            {
                // Created on first read, so the getter never returns null. Setting null makes the
                // next read create a fresh empty set.
                if (_selectedLinks == null)
                {
                    _selectedLinks = new MemberLinks();
                }
                return _selectedLinks;
            }
            set
            {
                _selectedLinks = value;
            }
        }

        public MemberLinkBase(string linkID, bool load) : base()
        {
            // Reset runs before ID is assigned. If Load then finds nothing, ID keeps linkID while
            // the other members keep their defaults.
            Reset();

            ID = linkID;
            if (load)
            {
                Load();
            }
        }

        /// <summary>
        /// This overload never loads, so ID stays "0" until set.
        /// </summary>
        public MemberLinkBase(string connectionString) : base(connectionString)
        {
            Reset();
        }

        public void Reset()
        {
            ID = "0";
            MemberStatus = Constants.MemberLink.MemberLinkStatus.Unavailable;
            Restrictions = new MemberLinkRestrictions();
            RelatedLinks = new MemberLinks();
            _dataState = Transport.DataState.Empty;
        }

        public bool Insert(bool includeDetails)
        {
            var data = new Data.MemberLinks(Data.BaseObjects.BaseDataObject.DatabasePrefix.Links);
            // The base row goes in first. The method returns false at the first step that fails,
            // and no later step runs. Restrictions and related links are written only when
            // includeDetails is true.
            if (!data.Insert(GetDetails()))
            {
                return false;
            }

            if (includeDetails)
            {
                if (!Restrictions.Insert(ID))
                {
                    return false;
                }
                if (!RelatedLinks.InsertAll(ID))
                {
                    return false;
                }
            }
            return true;
        }

        public bool RemoveLink(string linkToRemove)
        {
            
            // The ID must already be in RelatedLinks, compared case-insensitively. Only the stored
            // row is removed; the in-memory RelatedLinks list is not changed here.
            if (!RelatedLinks.Exists(link => link.LinkID.Equals(linkToRemove, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            var data = new Data.MemberLinks(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Links);
            return data.RemoveLink(ID, linkToRemove);
        }

        public bool AcceptLink(string linkIdToAccept)
        {
            // Takes the stored link, marks it as Linked, and saves it under this member's ID.
            var link = RelatedLinks.Find(related => related.LinkID.Equals(linkIdToAccept, System.StringComparison.InvariantCultureIgnoreCase));
            // An ID not in RelatedLinks returns false without touching storage.
            if (link == null)
            {
                return false;
            }

            link.LinkStatus = Constants.MemberLink.LinkStatus.Linked;
            return link.Update(ID);
        }

        private void Load()
        {
            var data = new Data.MemberLinks(Data.BaseObjects.BaseDataObject.DatabasePrefix.Links);
            var details = data.Retrieve(ID);
            // Restrictions and RelatedLinks are replaced only on a successful retrieval. Otherwise
            // they keep the values Reset gave them.
            if (Transport.DataState.Loaded == details.DataState)
            {
                SetDetails(details);
                Restrictions = new MemberLinkRestrictions(ID);
                RelatedLinks = new MemberLinks(ID);
                DataState = Transport.DataState.Loaded;
            }
            else
            {
                DataState = Transport.DataState.Empty;
            }
        }

        private void SetDetails(MemberLinkBaseDetails details)
        {
            ID = details.ID;
            MemberStatus = details.MemberStatus;
            // This writes the backing field directly; Load also sets the DataState property
            // afterwards.
            _dataState = Transport.DataState.Loaded;
        }

        private MemberLinkBaseDetails GetDetails()
        {
            var details = new MemberLinkBaseDetails();
            details.ID = ID;
            details.MemberStatus = MemberStatus;
            // The details are always marked Loaded, whatever this object's own state is.
            details.DataState = Transport.DataState.Loaded;
            return details;
        }
    }
}
