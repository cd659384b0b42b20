/*
 * Declares member correspondence operations: listing by request, fetching one by id, reading
 * categories, validating, adding and modifying.
 */
namespace MeldaRen.Core.Buisness
{
    using MeldaRen.Core.Transport.ResultObjects;
    using MeldaRen.Core.Transport.QueryObjects;
    using MeldaRen.Core.Errors;
    using System.Collections.Generic;

    /// <summary>
    /// Collection of Correspondence based methods. Applying lookups to reduce pressure on DB server as required.
    /// </summary>
    public interface ICorrespondenceHelper
    {
        List<CorrespondenceDetail> GetMemberCorrespondences(CorrespondenceRequest requestDetails);
        CorrespondenceCategoryGroup GetCorrespondenceCategories();
        /// <summary>
        /// Validation returns a result type nested in CorrespondenceHelper, so this interface
        /// depends on that class.
        /// </summary>
        CorrespondenceHelper.ArgumentCheckResult ValidateCorrespondenceToAdd(CorrespondenceDetail correspondence);
        int AddCorrespondence(CorrespondenceDetail correspondence, string siteId);
        /// <summary>
        /// This overload adds a validate flag that the two-argument form lacks; both return an int.
        /// </summary>
        int AddCorrespondence(CorrespondenceDetail correspondence, string siteId, bool validate);
        CorrespondenceDetail GetMemberCorrespondence(int correspondenceId);
        void Modify(CorrespondenceDetail correspondence);
    }
}
