/*
 * Declares reading, adding and modifying member correspondence records, plus a category lookup, on
 * top of the shared base data-object contract.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface ICorrespondencesData
        : IBaseDataObject
    {
        List<CorrespondenceDetails> GetMemberCorrespondence(int memberID);
        /// <summary>
        /// Overload of the member lookup that takes a request object and a row count instead of a
        /// bare member id, and returns the singular CorrespondenceDetail type rather than
        /// CorrespondenceDetails.
        /// </summary>
        List<CorrespondenceDetail> GetMemberCorrespondence(MeldaRen.Core.Transport.QueryObjects.CorrespondenceRequest requestDetails, int rowCount);
        CorrespondenceCategoryGroup GetCorrespondenceCategories();
        void Add(CorrespondenceDetail correspondence);
        CorrespondenceDetail GetCorrespondence(int correspondenceId);
        void Modify(CorrespondenceDetail correspondence);
    }
}
