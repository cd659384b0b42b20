/*
 * Decides whether a swipe at an entry point opens the door, and builds the terminal's reply. The
 * public Validate seeds an event record and passes it by ref to the private Validate. The private
 * method fills in the entry point id, member id and non-member names. The public method then
 * copies the reason and door decision onto the record and writes it through MonitorHelper. The
 * private method resolves the entry point, sends barcodes to HandleBarcode, and otherwise finds a
 * holder by external data or swipe type before checking entry rules, overrides and duplicate
 * swipes and attaching any follow-up question through FindQuestions.
 */
using System;
using System.Collections.Generic;
using AccessControl.Models;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using EntryPoints = MeldaRen.Core.Buisness.EntryPoint.EntryPoints;

namespace AccessControl.Handlers
{
    public class ASPHandler : IControllerHandler
    {

        /// <summary>
        /// The event record is written for every outcome. For an unknown entry point its EntryPoint
        /// still holds the raw value passed in.
        /// </summary>
        public ASPResponse Validate(string cardId, string entryPoint)
        {
            //Returned Event Model
            var eventModel = new EventModel
            {
                Swipe = cardId,
                AllowEntry = false,
                EntryPoint = entryPoint
            };

            //Event processed
            var response = Validate(ref eventModel);

            //Re-save to db
            eventModel.Response = response.Reason;
            eventModel.AllowEntry = response.OpenDoor;

            var logger = new Helpers.MonitorHelper();
            logger.WriteEvent(eventModel);

            return response;
        }


        /// <summary>
        /// Every return leaves OpenDoor false except the barcode success path and the allow path.
        /// Reason is not assigned on those allow paths.
        /// </summary>
        private ASPResponse Validate(ref EventModel eventModel)
        {
            var response = new ASPResponse();
            var memberHelper = new Helpers.MemberHelper();
            var messageHelper = new Helpers.MessageHelper();
            var message = new MessageModel();

            var logger = new Helpers.LogHelper();
            var monitorHelper = new Helpers.MonitorHelper();
            var swipeHelper = new Helpers.SwipeHelper();

            response.CardId = eventModel.Swipe;
            response.EntryPoint = eventModel.EntryPoint;
            response.OpenDoor = false;

            // An unknown entry point ends processing before the heartbeat is written, so only
            // recognised entry points report through WriteHeartbeat.
            var entry = memberHelper.GetEntryPoint(eventModel.EntryPoint);
            if (entry == null)
            {
                message = messageHelper.GetDeniedMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;
                response.Reason = "Invalid entry point";

                return response;
            }

            monitorHelper.WriteHeartbeat(entry.Entrypoint.EntryPointId);

            // Barcodes are judged only on their decoded data. They skip the member lookup, the
            // message helper's site id and the eventModel.EntryPoint and MemberId updates made
            // further down.
            if (swipeHelper.GetSwipeType(eventModel.Swipe) == Helpers.SwipeTypes.Barcode)
            {
                HandleBarcode(eventModel, ref response, entry);
                if (!response.OpenDoor)
                {
                    message = messageHelper.GetDeniedMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;
                }
                else
                {
                    // Example: a stored door time of 6 gives 6 * 0.5 + 0.5 = 3.5.
                    response.DoorOpenTime = (decimal)entry.Entrypoint.CrcDoorOpenTime * 0.5m + 0.5m; //add 0.5s for signal delays
                    message = messageHelper.GetSuccessMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;

                    // Barcode entries record attendance against the member returned for id 0.
                    memberHelper.RecordAttendance(memberHelper.GetMember(0), entry, eventModel.Swipe);
                }

                return response;
            }



            // From here the event record holds the resolved entry point id instead of the value
            // received, and messages are looked up for the entry point's site.
            eventModel.EntryPoint = entry.Entrypoint.EntryPointId;
            messageHelper.SiteID = entry.Entrypoint.SiteId;

            Member member = null;
            EntrypointAccessedByType accessType = 0;
            Helpers.ExternalDataHelper externalDataHelper = new Helpers.ExternalDataHelper();
            Helpers.SwipeTypes barCodeSwipeType = Helpers.SwipeTypes.Unknown;
            string error = "";

            // A result of zero or more is a member id mapped from external data. A negative result
            // means no mapping, and the swipe-type lookups below decide instead.
            int transMemberId = externalDataHelper.GetMemberForSwipe(eventModel.Swipe, entry.Entrypoint.EntryPointId);

            if (transMemberId >= 0)
            {
                member = memberHelper.GetMember(transMemberId);
                accessType = EntrypointAccessedByType.External;
            }

            // Also reached when an external id maps to no member. In that case accessType is
            // already External and is replaced only for booking, subscription and product swipes,
            // not plain card swipes.
            if (member == null)
            {
                // When the external lookup found the member, barCodeSwipeType stays Unknown and
                // memberSubscriptionId stays null, so no subscription usage is updated for that
                // swipe.
                barCodeSwipeType = swipeHelper.GetSwipeType(eventModel.Swipe);
                switch (barCodeSwipeType)
                {
                    case Helpers.SwipeTypes.Booking:
                        member = memberHelper.GetMemberBookingRef(swipeHelper.RemovePrefix(eventModel.Swipe, barCodeSwipeType), entry, out error);
                        accessType = EntrypointAccessedByType.Booking;
                        break;

                    case Helpers.SwipeTypes.Subscription:
                        member = memberHelper.GetMemberSubscriptionRef(swipeHelper.RemovePrefix(eventModel.Swipe, barCodeSwipeType), entry, out error);
                        accessType = EntrypointAccessedByType.Subscription;
                        break;

                    case Helpers.SwipeTypes.Product:
                        member = memberHelper.GetMemberProductRef(swipeHelper.RemovePrefix(eventModel.Swipe, barCodeSwipeType), entry, out error);
                        accessType = EntrypointAccessedByType.Product;
                        break;

                    default:
                        member = memberHelper.GetMember(eventModel.Swipe, out error);
                        break;
                }
            }
            
            // error is the out message from the swipe-type lookup, which always runs when no
            // member was found earlier.
            if (member == null)
            {
                response.Reason = error;

                message = messageHelper.GetInvalidCardMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;

                return response;
            }

            // A member id of zero marks a holder without a member record, so their names are kept
            // on the event record.
            if (member.MemberId == 0)
            {
                eventModel.NonMemberFirstNames = member.FirstNames;
                eventModel.NonMemberLastName = member.LastName;
            }

            // Trim drops the joining space when a name part is empty, e.g. "" and "Smith" give
            // "Smith".
            response.FullName = (member.FirstNames + " " + member.LastName).Trim();
            eventModel.MemberId = member.MemberId;

            // A holder found by card or reference is still treated as external if the external
            // data lists them for this entry point, which bypasses the entry rules below.
            if (accessType != EntrypointAccessedByType.External)
            {
                if (externalDataHelper.CheckMember(member.MemberId, entry.Entrypoint.EntryPointId))
                {
                    accessType = EntrypointAccessedByType.External;
                }
            }

            int? memberSubscriptionId = null;

            bool entryStatus;
            EntrypointResponse entryResponse;
            // External access skips CheckEntryPoint and the read of entry.EntryStatus.
            if (accessType == EntrypointAccessedByType.External)
            {
                entryStatus = true;
                entryResponse = 0;
            }
            else
            {
                // memberSubscriptionId is filled here and is used only when recording subscription
                // usage for plain card swipes.
                entryStatus = memberHelper.CheckEntryPoint(member, entry, swipeHelper, accessType, out memberSubscriptionId);
                entryResponse = entry.EntryStatus;
            }

            // An overridden status becomes Allow only when the rules passed, the monitor holds an
            // override for this member and the entry point permits overriding. The conditions
            // short-circuit, so later calls are skipped once one fails. An overridden status that
            // is not converted falls to the deny branch.
            if (entryStatus && entryResponse == EntrypointResponse.IsOverridden
                && monitorHelper.IsOverriden(member.MemberId) && memberHelper.CheckIfEntryPointCanBeOverwritten(ref entry))
            {
                entryResponse = EntrypointResponse.Allow;
            }

            if (entryStatus && entryResponse != EntrypointResponse.IsOverridden)
            {
                bool duplicateSwipe = false;
                // Non-members (id 0) are never duplicate-checked. A true return denies entry. A
                // false return with duplicateSwipe set still opens the door but skips the
                // attendance and usage recording below.
                if (member.MemberId > 0 && memberHelper.CheckDuplicateSwipe(member, entry, eventModel.Swipe, ref duplicateSwipe))
                {
                    message = messageHelper.GetDeniedMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;
                    response.Reason = "Duplicate swipe";
                }
                else
                {
                    response.OpenDoor = true;
                    response.DoorOpenTime = (decimal)entry.Entrypoint.CrcDoorOpenTime * 0.5m + 0.5m; //add 0.5s for signal delays
                    message = messageHelper.GetSuccessMessage();
                    response.Message = message.Message;
                    response.MessageTimeout = message.Timeout;

                    // When a question is attached, attendance and subscription usage are not
                    // recorded here. ButtonHandler.HandleClick records them once the answer
                    // arrives.
                    FindQuestions(member, entry.Entrypoint.EntryPointId, response);
                    if (string.IsNullOrEmpty(response.Question) && !duplicateSwipe)
                    {
                        memberHelper.RecordAttendance(member, entry, eventModel.Swipe);

                        // Subscription barcodes update usage by their own reference. Plain card
                        // swipes update by the subscription id CheckEntryPoint returned, if any.
                        // Booking and product swipes update nothing.
                        if (barCodeSwipeType == Helpers.SwipeTypes.Subscription)
                        {
                            memberHelper.UpdateSubscriptionUsage(swipeHelper.RemovePrefix(eventModel.Swipe, barCodeSwipeType), entry.Entrypoint.SiteId);
                        }
                        else if (barCodeSwipeType == Helpers.SwipeTypes.Unknown && memberSubscriptionId.HasValue)
                        {
                            memberHelper.UpdateSubscriptionUsage(memberSubscriptionId.Value.ToString(), entry.Entrypoint.SiteId);
                        }
                    }
                }

                return response;
            }
            else
            {
                // Reason is rebuilt from every denying infringement, comma separated. For example,
                // deny responses "A" and "B" give "A, B", and none gives an empty reason.
                response.Reason = "";
                foreach (InfringementResponse infringment in entry.Responses)
                {
                    if (infringment.IsDeny)
                    {
                        response.Reason += response.Reason.Length > 0 ? ", " : "";
                        response.Reason += infringment.ToStringPair().Value;
                    }
                }
                message = messageHelper.GetDeniedMessage();
                response.Message = message.Message;
                response.MessageTimeout = message.Timeout;
                // The denial is logged twice: to the application log with the member id, and to
                // the event log as PointAccessDenied for the entry point's site.
                string logEntry = string.Format("Entry denied! Card ID {0}, member ID {1}: {2}", eventModel.Swipe, member.MemberId, response.Reason);
                logger.Info.Log(logEntry);

                logEntry = string.Format("Card ID {0}: {1}", eventModel.Swipe, response.Reason);
                memberHelper.WriteToPlus2EventLog((int)EventTypes.PointAccessDenied, entry.Entrypoint.SiteId, member.MemberId, logEntry);
            }
            

            return response;
        }

        /// <summary>
        /// Checks run in a fixed order (decode result, entry point, site, date window), and the
        /// first failure sets Reason and returns with OpenDoor untouched. The caller fills in
        /// messages and door time.
        /// </summary>
        private void HandleBarcode(EventModel eventModel, ref ASPResponse r, EntryPoints entry)
        {
            var sh = new Helpers.SwipeHelper();
            var code = sh.RemovePrefix(eventModel.Swipe, Helpers.SwipeTypes.Barcode);
            var ac = new MeldaRen.Core.Data.AccessControl();
            var barcodeData = ac.DecodeBarcode(code);

            if (barcodeData.Result != AccessControlBarcodeParametersResult.Success)
            {
                r.Reason = "Invalid barcode";
                return;
            }

            if (!barcodeData.EntryPointIds.Contains(entry.Entrypoint.EntryPointId))
            {
                r.Reason = "Invalid entry point";
                return;
            }

            // An empty site in the barcode accepts any site.
            if (!string.IsNullOrEmpty(barcodeData.SiteId) && barcodeData.SiteId != entry.Entrypoint.SiteId)
            {
                r.Reason = "Invalid site";
                return;
            }

            // Valid only while DateFrom <= now <= DateTo, with both ends inclusive.
            if (barcodeData.DateTo < DateTime.Now || barcodeData.DateFrom > DateTime.Now)
            {
                r.Reason = "Invalid date/time";
                return;
            }

            r.OpenDoor = true;
        }


        /// <summary>
        /// A question is attached only when it has at least one button. No question, or one without
        /// buttons, leaves Question unset, which the caller reads as no follow-up.
        /// </summary>
        private void FindQuestions(Member member, string entryPoint, ASPResponse response)
        {
            var qh = new Helpers.QuestionHelper();
            var questionText = qh.GetQuestion(member.MemberId, entryPoint);
            if (questionText != null)
            {
                if (questionText.Buttons != null && questionText.Buttons.Count > 0)
                {
                    response.Question = questionText.QuestionText;
                    response.QuestionTimeout = questionText.QuestionTimeout;
                    response.Buttons = new List<ButtonResponse>();
                    ButtonResponse btn;
                    foreach (var button in questionText.Buttons)
                    {
                        btn = new ButtonResponse
                        {
                            ID = button.ID,
                            Text = button.ButtonText
                        };
                        response.Buttons.Add(btn);
                    }
                }
            }
        }


        /// <summary>
        /// Returns canned replies driven by the card id. A card ending in "7" gives i = 7: it is
        /// odd, so the door stays shut, and 7 &gt;= 5, so no question is added. A card ending in
        /// "3" is odd, but 3 &lt; 5 reopens the door and adds the question. A non-digit last
        /// character leaves i at 0 and gets the question. One fixed card id is always denied with a
        /// reception message.
        /// </summary>
        public ASPResponse Debug(string cardId, string entryPoint)
        {
            var response = new ASPResponse();
            response.CardId = cardId;
            response.EntryPoint = entryPoint;
            response.Message = "Enjoy your visit";
            response.OpenDoor = true;

            var buttons = new List<ButtonResponse>();

            var lastDigit = cardId.Substring(cardId.Length - 1, 1);
            int i = 0;
            if (cardId == "AMG3000009")
            {
                response.OpenDoor = false;
                response.Message = "Sorry, please see reception";
                return response;
            }

            int.TryParse(lastDigit, out i);
            if (i % 2 == 1)
            {
                response.OpenDoor = false;
            }

            if (i < 5 || cardId == "600053")
            {
                response.OpenDoor = true;
                response.Question = "Are you going swimming?";

                //yes
                var b = new ButtonResponse();
                b.ID = 17;
                b.Text = "Yes";
                buttons.Add(b);

                //no
                b = new ButtonResponse();
                b.ID = 51;
                b.Text = "No";
                buttons.Add(b);

                response.Buttons = buttons;
            }

            return response;
        }
    }
}
