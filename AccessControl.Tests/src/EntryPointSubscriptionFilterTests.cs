/*
 * Builds a member's subscriptions around one swipe time and passes them through the two
 * entry-point filters in turn: first the allocated ones, then those current at the swipe. Each
 * subscription differs from RUNNING in one date or usage value, so each rejection has a single
 * cause.
 */
using System;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MemberSubscriptions = MeldaRen.Core.Business.Subscriptions;
using Subscription = MeldaRen.Core.Buisness.Subscription;

namespace AccessControl.Tests
{
    [TestClass]
    public class EntryPointSubscriptionFilterTests
    {
        // A turnstile entry check (001 asks 006's EntryPoints) takes the member's allocated
        // subscriptions, then lets in only on those current at the swipe: inside their dates and,
        // for usage subscriptions, with usage left.
        [TestMethod]
        public void FilterEntrypointSubs_CurrentKeepsSubsRunningAtTheSwipeWithUsageLeft()
        {
            // Every date below is an offset from this moment, so the expected result does not
            // depend on when the test runs.
            DateTime swipe = new DateTime(2024, 5, 10, 9, 30, 0);
            MemberSubscriptions subs = new MemberSubscriptions
            {
                Sub("RUNNING", swipe.AddDays(-10), swipe.AddDays(20), null, null),
                Sub("EXPIRED", swipe.AddDays(-40), swipe.AddDays(-1), null, null),
                Sub("NOT-STARTED", swipe.AddDays(1), swipe.AddDays(30), null, null),
                Sub("USED-UP", swipe.AddDays(-10), swipe.AddDays(20), 10, 0),
                Sub("USAGE-LEFT", swipe.AddDays(-10), swipe.AddDays(20), 10, 3),
            };

            MemberSubscriptions allocated = subs.FilterEntrypointSubs(FilterType.AddedOrAdjusted);
            MemberSubscriptions current = allocated.FilterEntrypointSubs(FilterType.Current, swipe);

            // AddedOrAdjusted keeps all five here, so only the Current filter decides the outcome.
            Assert.AreEqual(5, allocated.Count);
            // EXPIRED ended the day before the swipe, NOT-STARTED begins the day after, and
            // USED-UP has 0 of its 10 uses left. RUNNING has no usage limit, and USAGE-LEFT has 3
            // uses left.
            CollectionAssert.AreEqual(new[] { "RUNNING", "USAGE-LEFT" }, current.Select(s => s.SubTypeId).ToArray());
            Assert.IsNull(new MemberSubscriptions().FilterEntrypointSubs(FilterType.AddedOrAdjusted), "no subscriptions at all gives null, which the entry check reads as none");
        }

        private static Subscription Sub(string subTypeId, DateTime start, DateTime end, int? maximumUsage, int? usageRemaining)
        {
            return new Subscription(new SubscriptionDetails
            {
                SubTypeId = subTypeId,
                StartDate = start,
                OriginalStartDate = start,
                EndDate = end,
                MaximumUsage = maximumUsage,
                UsageRemaining = usageRemaining
            });
        }
    }
}
