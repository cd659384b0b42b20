/*
 * Represents one link between members, with its type, status, originator flag and multiplier, and
 * saves it through the links database. Every constructor starts from the Reset defaults, and the
 * details constructor then overwrites the link id, type, status and originator flag. Insert and
 * Update turn the current values back into MemberLinkDetails and pass them to a new MemberLinks
 * data object together with the main link id.
 */
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.MemberLink;

namespace MeldaRen.Core.Buisness.MemberLink
{
    public class MemberLink : BaseBusinessObject
    {
        
        public string LinkID { get; set; }
        public MeldaRen.Core.Constants.MemberLink.LinkType LinkType { get; set; }
        public MeldaRen.Core.Constants.MemberLink.LinkStatus LinkStatus { get; set; }
        public bool IsOriginator { get; set; }
        /// <summary>
        /// This value is not copied by SetDetails or GetDetails, so it stays 1 after loading from
        /// details and is not included in what is saved.
        /// </summary>
        public int Multiplier { get; set; }
        public MemberLinkBase MemberBase { get; set; }

        /// <summary>
        /// Starts from the Reset defaults and then sets only the link id.
        /// </summary>
        public MemberLink(string linkID, bool load)
        {
            Reset();

            this.LinkID = linkID;

        }

        public MemberLink(string connectionString) : base(connectionString)
        {
            Reset();
        }

        public MemberLink(MemberLinkDetails details)
        {
            Reset();
            SetDetails(details);
            // SetDetails has already marked the state as Loaded; this line sets it again through
            // the property.
            DataState = DataState.Loaded;
        }

        /// <summary>
        /// Multiplier 1 makes a fresh link count as one member in MemberLinks.MembersCount, and the
        /// Empty state tells a new link apart from one built from details.
        /// </summary>
        public void Reset()
        {
            LinkID = "0";
            LinkType = MeldaRen.Core.Constants.MemberLink.LinkType.Buddy;
            LinkStatus = MeldaRen.Core.Constants.MemberLink.LinkStatus.Pending;
            IsOriginator = true;
            Multiplier = 1;
            _dataState = DataState.Empty;
        }
        /// <summary>
        /// Builds a new data object on each call and returns its insert result; the link is saved
        /// under mainLinkID, and Update works the same way.
        /// </summary>
        public bool Insert(string mainLinkID)
        {
            var data = new Data.MemberLinks(BaseDataObject.DatabasePrefix.Links);
            return data.InsertLink(GetDetails(), mainLinkID);
        }

        public bool Update(string mainLinkID)
        {
            var data = new Data.MemberLinks(BaseDataObject.DatabasePrefix.Links);
            return data.UpdateLink(GetDetails(), mainLinkID);
        }

        public override string ToString()
        {
            // For link 42, pending as a buddy link, this gives "42 - [Pending as Buddy]".
            return string.Format("{0} - [{1} as {2}]", LinkID, LinkStatus, LinkType);
        }

        #region Private Methods

        private void SetDetails(MemberLinkDetails details)
        {
            LinkID = details.LinkID;
            LinkType = details.LinkType;
            LinkStatus = details.LinkStatus;
            IsOriginator = details.IsOriginator;
            _dataState = DataState.Loaded;
        }

        private MemberLinkDetails GetDetails()
        {
            var details = new MemberLinkDetails();

            details.LinkID = LinkID;
            details.LinkType = LinkType;
            details.LinkStatus = LinkStatus;
            details.IsOriginator = IsOriginator;
            // The details always report Loaded, whatever this object's own state is.
            details.DataState = DataState.Loaded;

            return details;
        }

        #endregion
    }
}
