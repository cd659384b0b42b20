/*
 * Declares subscription change operations: cancelling and undoing a cancellation, finding
 * cancellation and freeze dates, freezing, undoing or modifying a freeze, and charging fees. Each
 * operation takes a request object and returns a matching response type. The freeze-eligibility
 * and fee queries instead take a member id directly.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses.Enums;
using Subscriptions = MeldaRen.Core.Business.Subscriptions;

namespace MeldaRen.Core.HelperClasses
{
    public interface IChangeSubHelper
    {
        /// <summary>
        /// isChangeOfMembership defaults to false.
        /// </summary>
        CancelSubResponse CancelSub(CancelSubRequest request, bool isChangeOfMembership = false);
        GetCancellationEffectiveDateResponse GetCancellationEffectiveDate(GetCancellationEffectiveDateRequest request);
        UndoCancelSubResponse UndoCancelSub(UndoCancelSubRequest request);
        GetFreezeDatesResponse GetFreezeDates(GetFreezeDatesRequest request);
        GetFreezeEndDatesResponse GetFreezeEndDates(GetFreezeEndDatesRequest request);
        FreezeContactResponse FreezeContact(FreezeContactRequest request);
        /// <summary>
        /// Undoing and modifying a freeze both take the same ModifyFreezeContactRequest type.
        /// </summary>
        UndoFreezeContactResponse UndoFreezeContact(ModifyFreezeContactRequest request);
        ModifyFreezeContactResponse ModifyFreezeContact(ModifyFreezeContactRequest request);
        Subscriptions GetValidSubscriptionsForFreeze(int memberId);
        /// <summary>
        /// Takes both the new and the original freeze end dates along with a price level id.
        /// </summary>
        List<SubscriptionDetailsResult> GetMembershipFeeCharges(int memberId, DateTime freezeEndDate, DateTime originalFreezeEndDate, string priceLevelId);
    }


}
