/*
 * Declares data access for access control: the questions shown at entry points with their buttons
 * and actions, recorded events, entry point heartbeats, member overrides, external entry data and
 * barcodes. Search methods take page number, page size, sort column and sort order, and pair with
 * count methods for paging. It extends IBaseDataObject, so implementers also carry that contract.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;

using System;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Access Control database access.
    /// </summary>
    public interface IAccessControl :IBaseDataObject
    {
        List<AccessControlQuestion> SearchQuestions(int pageNumber, int pageSize, int sortBy, int sortOrder);
        AccessControlQuestion GetQuestion(int questionId);
        int GetQuestionsCount();
        List<AccessControlButton> GetButtons(int questionId);
        /// <summary>
        /// The second overload narrows the buttons by a button id as well as the question.
        /// </summary>
        List<AccessControlButton> GetButtons(int questionId, int buttonId);
        void DeleteQuestion(int questionId);
        void DeleteQuestionButton(int buttonId);
        /// <summary>
        /// Unlike DeleteQuestionButton this returns an int, named as the id of the question the
        /// button belonged to.
        /// </summary>
        int DeleteQuestionButtonReturnQuestionID(int buttonId);
        int GetAccessControlQuestionIDfromButtonID(int buttonId);
        void DeleteQuestionButtonAction(int actionId);
        List<KeyValuePair<string, string>> GetAllProducts();
        int UpdateQuestion(AccessControlQuestion question);
        int UpdateButton(AccessControlButton button);
        void UpdateQuestionStatus(int questionId, bool enabled);
        void UpdateButtonStatus(int buttonId, bool enabled);

        int WriteEvent(AccessControlEvent eventData);
        List<AccessControlEvent> GetEvents(int id);
        /// <summary>
        /// The second overload adds a site id to narrow the events.
        /// </summary>
        List<AccessControlEvent> GetEvents(int id, string siteId);
        int GetLatestEventId();
        int GetExternalDataEntryPointsCount();
        List<AccessControlExternalDataEntryPoint> SearchExternalDataEntryPoints(int pageNumber, int pageSize, int sortBy, int sortOrder);
        AccessControlExternalDataEntryPoint GetExternalDataEntryPoint(int ID);
        void DeleteExternalDataEntryPoint(int Id);
        List<AccessControlHeartbeat> GetHeartbeats();

        List<AccessControlHeartbeat> GetHeartbeats(string siteId);
        void WriteHeartbeat(string entryPointId, DateTime lastContactDate);
        AccessControlOverride GetOverride(int memberId);
        void WriteOverride(AccessControlOverride or);
        int GetOverrideCount(int memberId, int numDays);
        /// <summary>
        /// Returns a nullable DateTime rather than a bool, so the result can carry a date or be
        /// empty.
        /// </summary>
        DateTime? IsOverriden(int memberId, DateTime when);

        /// <summary>
        /// memberId may be null; cardID is passed separately.
        /// </summary>
        int InsertExternalData(string originatingApp, int? memberId, string cardID, string intergrationID, DateTime dateTimeFrom, DateTime dateTimeTo, int noOfSwipes);
        string GetExternalDataEntryPoint(string originatingApp,string integrationID);

        /// <summary>
        /// CreateBarcode and DecodeBarcode form a pair: one turns parameters into a barcode string,
        /// the other reads parameters back from one.
        /// </summary>
        string CreateBarcode(AccessControlBarcodeParameters parameters);
        AccessControlBarcodeParameters DecodeBarcode(string barcode);
    }

    
    
}
