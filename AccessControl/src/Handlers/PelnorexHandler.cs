/*
 * Decides whether a door at an entry point opens for a swiped card or barcode, and builds the
 * reader's reply. The public Validate wraps the private Validate, then copies the outcome onto the
 * event record and writes it to the monitor. The private Validate resolves the entry point and
 * writes a heartbeat. It then sends barcodes to HandleBarcode; for any other swipe it finds the
 * member through external data or the swipe type, applies access rules, overrides and
 * duplicate-swipe checks, and on success records attendance and subscription usage. Every exit
 * fills Message and MessageTimeout from MessageHelper.
 */
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.EntryPoint;
using MeldaRen.Core.Transport.ResultObjects;
using EntryPoints = MeldaRen.Core.Buisness.EntryPoint.EntryPoints;
using System;
using System.Linq;

namespace AccessControl.Handlers
{
    public class PelnorexHandler : IControllerHandler
    {
        public PelnorexResponse Validate(string cardId, string entryPoint)
        {
            // AllowEntry starts false and is set only from the response after validation; an
            // exception inside Validate propagates before any event is written.
            var eventModel = new EventModel() { Swipe = cardId, AllowEntry = false, EntryPoint = entryPoint };

            // Passed by ref because the private Validate rewrites EntryPoint to the resolved id
            // and fills the member and non-member fields that the written event carries.
            PelnorexResponse response = Validate(ref eventModel);
            eventModel.Response = response.Reason;
            eventModel.AllowEntry = response.OpenDoor;

            var monitorHelper = new MonitorHelper();
            monitorHelper.WriteEvent(eventModel);

            return response;
        }

        private PelnorexResponse Validate(ref EventModel eventModel)
        {
            var response = new PelnorexResponse();
            var memberHelper = new MemberHelper();
            var messageHelper = new MessageHelper();
            var message = new MessageModel();
            var logHelper = new LogHelper();
            var monitorHelper = new MonitorHelper();
            var swipeHelper = new SwipeHelper();

            response.CardId = eventModel.Swipe;
            response.EntryPoint = eventModel.EntryPoint;
            response.OpenDoor = false;

            //Get the entry point
            EntryPoints entry = memberHelper.GetEntryPoint(eventModel.EntryPoint);
            // An unknown entry point is denied before any heartbeat is written.
            if (entry == null)
            {
                message = messageHelper.GetDeniedMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;
                response.Reason = "Invalid entry point";
                return response;
            }

            // Written for every resolved entry point, whatever the outcome of the swipe.
            monitorHelper.WriteHeartbeat(entry.Entrypoint.EntryPointId);

            //Code for barcodes
            if (swipeHelper.GetSwipeType(eventModel.Swipe) == SwipeTypes.Barcode)
            {
                this.HandleBarcode(eventModel, ref response, entry);
                if (response.OpenDoor == false)
                {
                    message = messageHelper.GetDeniedMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;
                }
                else
                {
                    // Door open time is CrcDoorOpenTime × 0.5 + 0.5, e.g. 4 gives 2.5 and 0 gives
                    // 0.5; member swipes below use the same formula.
                    response.DoorOpenTime = entry.Entrypoint.CrcDoorOpenTime * 0.5m + 0.5m;
                    message = messageHelper.GetSuccessMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;
                    // Barcode attendance is recorded against the member returned for id 0.
                    memberHelper.RecordAttendance(memberHelper.GetMember(0), entry, eventModel.Swipe);
                }
                return response;
            }

            // From here on the event carries the resolved entry point id rather than the caller's
            // value.
            eventModel.EntryPoint = entry.Entrypoint.EntryPointId;
            messageHelper.SiteID = entry.Entrypoint.SiteId;

            //Check that the swipe's format is valid and the member exists
            MeldaRen.Core.Buisness.Member member = null;
            EntrypointAccessedByType accessedBy = EntrypointAccessedByType.Unknown;
            ExternalDataHelper extHelper = new ExternalDataHelper();
            SwipeTypes sType = SwipeTypes.Unknown;
            String error = "";

            // External data is tried first: a non-negative id means the swipe belongs to that
            // member and access counts as OtherBarcode, while a negative result falls through to
            // the lookups by swipe type.
            int externalMemberId = extHelper.GetMemberForSwipe(eventModel.Swipe, entry.Entrypoint.EntryPointId);
            if (externalMemberId >= 0)
            {
                member = memberHelper.GetMember(externalMemberId);
                accessedBy = EntrypointAccessedByType.OtherBarcode;
            }

            if (member == null)
            {
                // sType is only set on this path, so a member found through external data leaves
                // it Unknown and no subscription usage is updated later.
                sType = swipeHelper.GetSwipeType(eventModel.Swipe);
                switch (sType)
                {
                    case SwipeTypes.Booking:
                        member = memberHelper.GetMemberBookingRef(swipeHelper.RemovePrefix(eventModel.Swipe, sType), entry, out error);
                        accessedBy = EntrypointAccessedByType.Booking;
                        break;
                    case SwipeTypes.Subscription:
                        member = memberHelper.GetMemberSubscriptionRef(swipeHelper.RemovePrefix(eventModel.Swipe, sType), entry, out error);
                        accessedBy = EntrypointAccessedByType.Membership;
                        break;
                    case SwipeTypes.Product:
                        member = memberHelper.GetMemberProductRef(swipeHelper.RemovePrefix(eventModel.Swipe, sType), entry, out error);
                        accessedBy = EntrypointAccessedByType.SingleEntry;
                        break;
                    default:
                        // Any other type, integrated access included, is looked up as a plain
                        // member swipe and leaves accessedBy at Unknown.
                        member = memberHelper.GetMember(eventModel.Swipe, out error);
                        break;
                }
            }
            if (member == null)
            {
                // The error text from the lookup that ran becomes the reason for the invalid-card
                // reply.
                response.Reason = error;
                message = messageHelper.GetInvalidCardMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;
                return response;
            }
            else
            {
                // For MemberId 0 the names are kept on the event's non-member fields.
                if (member.MemberId == 0)
                {
                    eventModel.NonMemberFirstNames = member.FirstNames;
                    eventModel.NonMemberLastName = member.LastName;
                }
            }
            response.FullName = (member.FirstNames + " " + member.LastName).Trim();

            eventModel.MemberId = member.MemberId;
            // A member known to external data for this entry point counts as OtherBarcode even
            // when found by card, which bypasses CheckEntryPoint below.
            if (accessedBy != EntrypointAccessedByType.OtherBarcode && extHelper.CheckMember(member.MemberId, entry.Entrypoint.EntryPointId))
            {
                accessedBy = EntrypointAccessedByType.OtherBarcode;
            }

            //Check that the member is authorised
            int? subscriptionId = null;
            bool valid;
            EntrypointResponse entrypointResponse;
            // OtherBarcode access is allowed outright. Every other swipe must pass
            // CheckEntryPoint, which can also report the subscription used, and takes the entry
            // point's status.
            if (accessedBy == EntrypointAccessedByType.OtherBarcode)
            {
                valid = true;
                entrypointResponse = EntrypointResponse.Allow;
            }
            else
            {
                valid = memberHelper.CheckEntryPoint(member, entry, swipeHelper, accessedBy, out subscriptionId);
                entrypointResponse = entry.EntryStatus;
            }
            // An Overwrite status becomes Allow only when the monitor shows the member as
            // overridden and the entry point allows overwriting; otherwise it stays Overwrite and
            // the swipe is denied below.
            if (valid && entrypointResponse == EntrypointResponse.Overwrite && monitorHelper.IsOverriden(member.MemberId))
            {
                if (memberHelper.CheckIfEntryPointCanBeOverwritten(ref entry)) entrypointResponse = EntrypointResponse.Allow;
            }

            // The door opens for any valid check whose status is not Overwrite.
            if (valid && entrypointResponse != EntrypointResponse.Overwrite)
            {
                var isDuplicateSwipe = false;
                // Duplicate checking runs only for members with an id above 0. A true return
                // denies the swipe. A false return with isDuplicateSwipe set still opens the door
                // but skips recording attendance and usage.
                if (member.MemberId > 0 && memberHelper.CheckDuplicateSwipe(member, entry, eventModel.Swipe, ref isDuplicateSwipe))
                {
                    message = messageHelper.GetDeniedMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;
                    response.Reason = "Duplicate swipe";
                }
                else
                {
                    response.OpenDoor = true;
                    response.DoorOpenTime = (Decimal)(entry.Entrypoint.CrcDoorOpenTime * 0.5m + 0.5m);
                    message = messageHelper.GetSuccessMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;

                    if (!isDuplicateSwipe)
                    {
                        memberHelper.RecordAttendance(member, entry, eventModel.Swipe);

                        // Subscription swipes update usage from the reference in the swipe itself;
                        // integrated-access swipes use the subscription id from CheckEntryPoint,
                        // if it gave one.
                        if (sType == SwipeTypes.Subscription)
                        {
                            memberHelper.UpdateSubscriptionUsage(swipeHelper.RemovePrefix(eventModel.Swipe, sType),
                                entry.Entrypoint.SiteId);
                        }
                        else if (sType == SwipeTypes.IntegratedAccess)
                        {
                            if (subscriptionId.HasValue)
                            {
                                memberHelper.UpdateSubscriptionUsage(subscriptionId.ToString(), entry.Entrypoint.SiteId);
                            }
                        }
                    }
                }
            }
            else
            {
                response.Reason = "";
                // Reason lists the value of every deny response, comma-separated, e.g. deny
                // responses A and B give "A, B"; it stays empty when none is marked deny.
                foreach (InfringementResponse inf in entry.Responses)
                {
                    if (inf.IsDeny)
                    {
                        response.Reason += (response.Reason.Length>0?", ":"") + inf.ToStringPair().Value;
                    }
                }
                message = messageHelper.GetDeniedMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;

                var logMsg = string.Format("Entry denied! Card ID {0}, member ID {1}: {2}", eventModel.Swipe, member.MemberId, response.Reason);
                logHelper.Info.Log(logMsg);
                logMsg = string.Format("Card ID {0}: {1}", eventModel.Swipe, response.Reason);
                // Besides the local log, the denial goes to the site event log as InvalidEntry,
                // with the card and member.
                memberHelper.WriteToPlus2EventLog((int)EventLogEvents.InvalidEntry, entry.Entrypoint.SiteId, member.MemberId, logMsg);
            }

            return response;
        }

        private void HandleBarcode(EventModel eventModel, ref PelnorexResponse r, EntryPoints entry)
        {
            SwipeHelper sHelper = new SwipeHelper();
            string barcode = sHelper.RemovePrefix(eventModel.Swipe, SwipeTypes.Barcode);
            MeldaRen.Core.Data.AccessControl dbAC = new MeldaRen.Core.Data.AccessControl();
            var result = dbAC.DecodeBarcode(barcode);
            // Checks run in order, and the first failure sets Reason and returns without touching
            // OpenDoor, which the caller set to false beforehand.
            if (result.Result != AccessControlBarcodeParametersResult.Valid)
            {
                r.Reason = "Invalid barcode";
                return;
            }
            // This compares the caller's raw entry point value, since it runs before
            // eventModel.EntryPoint is replaced by the resolved id.
            if (!result.EntryPointIds.Contains(eventModel.EntryPoint))
            {
                r.Reason = "Invalid entry point";
                return;
            }
            // A barcode without a site passes this check at any site.
            if (!string.IsNullOrEmpty(result.SiteId) && result.SiteId != entry.Entrypoint.SiteId)
            {
                r.Reason = "Invalid site";
                return;
            }
            // The barcode is accepted only from DateFrom through DateTo, both ends included,
            // compared against local time.
            if (result.DateTo < DateTime.Now || result.DateFrom > DateTime.Now)
            {
                r.Reason = "Invalid date/time";
                return;
            }
            r.OpenDoor = true;
        }
    }
}
