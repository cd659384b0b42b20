using MeldaRen.Core.Data.BaseObjects;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Storage contract for member documents and static documents.
    /// </summary>
    public interface IMemberDocuments : IBaseDataObject
    {
        /// <summary>
        /// Returns a list of all member document types ordered by Description. 
        /// </summary>
        List<MemberDocumentType> GetDocumentTypes();

        /// <param name="documentId">Optionally passed to only return documents of type "Pack" with the given identifier.</param>
        List<MemberDocument> GetMemberDocuments(int memberId, int documentId = 0);
        /// <summary>
        /// Returns an int for the document just added.
        /// </summary>
        int AddDocument(MemberDocument document);
        bool DeleteMemberDocument(int memberId, int documentId, MemberDocumentUser user);
        /// <summary>
        /// On failure the reason is returned through errorMsg.
        /// </summary>
        bool UploadDocument(MemberDocument document, out string errorMsg);
        byte[] GetDocumentContent(string filename);
        string GetMediaType(string filename);
        /// <summary>
        /// Removes the link between a document and one subscription.
        /// </summary>
        void DeleteMemberDocumentSubscription(int memberId, int documentId, int subscriptionRef, MemberDocumentUser user);
        void AddDocumentSubscriptionLink(int documentId, List<int> subscriptionRefs);
        /// <summary>
        /// Unlinks the specified document (a pack) from the given subscription(s)
        /// </summary>
        /// <param name="documentId">The document (pack_document.DocumentID) to unlink from the subscription(s)</param>
        /// <param name="sunscriptionRefs">A list of subscriptionRefs to unlink the document from</param>
        void UnlinkDocumentFromMembership(int documentId, List<int> sunscriptionRefs);
        void EditDocument(MemberDocument document);

        #region Static Documents
        /// <summary>
        /// When folder is null, the implementation chooses the folder to use.
        /// </summary>
        string[] GetStaticDocuments(string folder = null);
        byte[] GetStaticDocumentContent(string filename, string folder = null);
        /// <summary>
        /// The isAttachment flag changes how the file is treated; errors come back through the
        /// error out parameter.
        /// </summary>
        bool DeleteStaticDocument(string filename, out string error, string folder = null, bool isAttachment = false);
        bool AssignStaticDocumentToMember(AssignStaticDocument document);
        bool UploadStaticDocument(StaticDocument document, out string errorMsg, string folder = null);
        /// <summary>
        /// Returns an int, likely the number of files removed.
        /// </summary>
        int DeleteDocuments(System.Collections.Generic.List<string> filenames);
        int DeleteOrphanedDocuments();
        #endregion
    }
}
