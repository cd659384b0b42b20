/*
 * Handles the answer to a question shown after a swipe. HandleClick resolves the entry point and
 * holder the same way as ASPHandler's swipe-type lookup. It then records the attendance and
 * subscription usage that the swipe handler held back, and applies the clicked button's actions:
 * selling its products and recording attendance at extra entry points. The string overload only
 * wraps its inputs in an event record.
 */
using System.Linq;
using AccessControl.Helpers;
using AccessControl.Models;

namespace AccessControl.Handlers
{
    public class ButtonHandler
    {
        public bool HandleClick(string cardId, string entryPoint, int buttonId)
        {
            //Returned Event Model
            var eventModel = new EventModel
            {
                Swipe = cardId,
                AllowEntry = false,
                EntryPoint = entryPoint
            };
            
            return HandleClick(eventModel, buttonId);
        }

        /// <summary>
        /// Returns false when the entry point or holder is unknown (with the reason on
        /// eventModel.Response) or when selling products fails. Otherwise it returns true, even
        /// when the button has no actions.
        /// </summary>
        public bool HandleClick(EventModel eventModel, int buttonId)
        {
            var memberHelper = new MemberHelper();
            var entryPointModel = memberHelper.GetEntryPoint(eventModel.EntryPoint);
            if (entryPointModel == null)
            {
                eventModel.Response = "Invalid entry point";
                return false;
            }

            MeldaRen.Core.Buisness.Member member = null;
            SwipeHelper swipeHelper = new SwipeHelper();
            var swipeType = swipeHelper.GetSwipeType(eventModel.Swipe);
            System.String msg;
            // Plain card swipes keep this default access type, which is passed to CheckEntryPoint
            // and SellProducts.
            var accessType = MeldaRen.Core.Constants.EntrypointAccessedByType.Library;    //default

            switch (swipeType)
            {
                case SwipeTypes.Booking:
                    member = memberHelper.GetMemberBookingRef(swipeHelper.RemovePrefix(eventModel.Swipe,swipeType), entryPointModel, out msg);
                    accessType = MeldaRen.Core.Constants.EntrypointAccessedByType.Booking;
                    break;

                case SwipeTypes.Subscription:
                    member = memberHelper.GetMemberSubscriptionRef(swipeHelper.RemovePrefix(eventModel.Swipe,swipeType), entryPointModel, out msg);
                    accessType = MeldaRen.Core.Constants.EntrypointAccessedByType.Subscription;
                    break;

                case SwipeTypes.Product:
                    member = memberHelper.GetMemberProductRef(swipeHelper.RemovePrefix(eventModel.Swipe,swipeType), entryPointModel, out msg);
                    accessType = MeldaRen.Core.Constants.EntrypointAccessedByType.Product;
                    break;

                default:
                    member = memberHelper.GetMember(eventModel.Swipe, out msg);
                    break;
            }

            if (member == null)
            {
                eventModel.Response = msg;
                return false;
            }

            // Non-members (id 0) skip the duplicate check, so their attendance is always recorded.
            // CheckDuplicateSwipe's return value is ignored here; only the ref flag decides.
            bool dup = false;
            if (member.MemberId > 0)
            {
                memberHelper.CheckDuplicateSwipe(member, entryPointModel, eventModel.Swipe, ref dup);
            }
            if (!dup)
            {
                memberHelper.RecordAttendance(member, entryPointModel, eventModel.Swipe);

                if (swipeType == SwipeTypes.Subscription)
                {
                    memberHelper.UpdateSubscriptionUsage(swipeHelper.RemovePrefix(eventModel.Swipe,swipeType), entryPointModel.Entrypoint.SiteId);
                }
                else
                {
                    // The subscription id is obtained by rerunning CheckEntryPoint. Usage is
                    // updated only when the entry point's status after that call is not
                    // IsOverridden.
                    if (swipeType == SwipeTypes.Unknown)
                    {
                        int? memberSubscriptionId;
                        memberHelper.CheckEntryPoint(member, entryPointModel, swipeHelper, accessType, out memberSubscriptionId);
                        var entryResponse = entryPointModel.EntryStatus;
                        if (entryResponse != MeldaRen.Core.Constants.EntrypointResponse.IsOverridden && memberSubscriptionId.HasValue)
                        {
                            memberHelper.UpdateSubscriptionUsage(
                                memberSubscriptionId.Value.ToString(), 
                                entryPointModel.Entrypoint.SiteId);
                        }
                    }
                }

                
            }

            var questionHelper = new QuestionHelper();
            var action = questionHelper.GetButtonAction(buttonId);

            bool res = true;
            // A null or empty action list skips both steps, and the result stays true.
            if (action != null && action.Count > 0)
            {
                // do product
                var products = action.Where(a => !string.IsNullOrEmpty(a.ProductID)).Select(a => a.ProductID).ToArray();
                if (products.Length > 0)
                {
                    var result = memberHelper.SellProducts(member, products, entryPointModel.Entrypoint.EntryPointId, accessType);
                    if (result == -1)
                    {
                        res = false;
                    }
                }

                // do entry point
                var epointId = action.Where(a => !string.IsNullOrEmpty(a.EntryPointID)).Select(a => a.EntryPointID).ToArray();
                if (epointId.Length > 0)
                {
                    // Unknown entry point ids are skipped. Each known one gets an attendance
                    // record for the same swipe, without a duplicate check.
                    foreach (var epid in epointId)
                    {
                        var epoint = memberHelper.GetEntryPoint(epid);
                        if (epoint != null)
                        {
                            memberHelper.RecordAttendance(member, epoint, eventModel.Swipe);
                        }
                    }
                }
            }

            return res;
        }


        /// <summary>
        /// Always reports success and ignores its arguments.
        /// </summary>
        public bool Debug(string cardId, string entryPoint, int buttonId)
        {
            return true;
        }
    }
}
