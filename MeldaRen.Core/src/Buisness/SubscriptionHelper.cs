using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Utilities;
using EventLog = MeldaRen.Core.Utilities.EventLog;

namespace MeldaRen.Core.Buisness
{
    public class SubscriptionHelper
    {
        public static SuccessFailureWithMessage StopSubscriptionRenewal(StopSubscriptionRenewalRequest requestParameters)
        {
            return new Subscriptions().StopSubscriptionRenewal(requestParameters);
        }

        /// <summary>
        /// Modifies the subscription renewal dates.
        /// </summary>
        /// <param name="requestParameters">The request parameters.</param>
        /// <returns></returns>
        public static SuccessFailureWithMessage ModifySubscriptionRenewalDates(ModifySubscriptionRequest requestParameters)
        {
            EventLog eventLog = new EventLog();
            ISubscriptionData subscriptions = new Subscriptions();
            SubscriptionDetails details = subscriptions.Retrieve(requestParameters.SubcriptionRef);
            SuccessFailureWithMessage result = new Subscriptions().ModifySubscriptionRenewalDates(requestParameters);

            int subscriberId = requestParameters.MemberId;

            //If the subscription applies to links and has a primary member, log against the primary member
            if (details.ApplyToLinks && details.PrimaryMemberId > 0)
            {
                subscriberId = details.PrimaryMemberId;
            }

            //If earliest enddate is changed
            if (requestParameters.EarliestEndDate != details.EarliestEndDate)
            {
                string oldDate = (details.EarliestEndDate == null) ? null : details.EarliestEndDate.Value.ToString("dd/MM/yyyy");
                string newDate = (requestParameters.EarliestEndDate == null) ? null : requestParameters.EarliestEndDate.Value.ToString("dd/MM/yyyy");

                eventLog.WriteEventLog(requestParameters.SiteId, 3, requestParameters.UserId, requestParameters.PcId, subscriberId, 0,
                                               null, "Subscription Allocation", "Earliest End Date", oldDate, newDate);
            }

            //If RenewalStopdate is changed
            if (requestParameters.RenewalStopDate != details.RenewalStopDate)
            {
                string oldRenewalStopDate = (details.RenewalStopDate == null) ? null : details.RenewalStopDate.Value.ToString("dd/MM/yyyy");
                string newRenewalStopDate = (requestParameters.RenewalStopDate == null) ? null : requestParameters.RenewalStopDate.Value.ToString("dd/MM/yyyy");

                eventLog.WriteEventLog(requestParameters.SiteId, 3, requestParameters.UserId, requestParameters.PcId, subscriberId, 0,
                                               null, "Subscription Allocation", "Renewal Stop Date", oldRenewalStopDate, newRenewalStopDate);
            }
            return result;
        }

        /// <summary>
        /// Chooses the best price level for member.
        /// </summary>
        /// <param name="memberPriceLevel">The member price level.</param>
        /// <param name="subPriceLevel">The subscription price level.</param>
        /// <param name="configPriceLevels">The config applicable price levels.</param>
        /// <param name="useSubPriceLevel">if set to <c>true</c> [use subs price level].</param>
        /// <param name="siteId">The site id.</param>
        public static string ChooseBestPriceLevelForMember(string memberPriceLevel, string subPriceLevel, IEnumerable<string> configPriceLevels, bool useSubPriceLevel, IEnumerable<string> exclusionList, string siteId, DateTime? dateOfBirth, IEnumerable<PriceLevelsInfo> allPriceLevels, string memberCaptureDefaultPriceLevel, string siteDefaultPriceLevel, DateTime dateForPriceCheck)
        {
            //Choose best price levels from member, config sub, and default
            string currentPriceLevel = memberPriceLevel;

            //If member price level isn't set use best one for member age
            if (string.IsNullOrEmpty(currentPriceLevel))
            {
                if (configPriceLevels != null && configPriceLevels.Any())
                {
                    //If config price lvls only contains one then use that
                    if (configPriceLevels.Count() == 1)
                    {
                        currentPriceLevel = configPriceLevels.First();
                    }
                    else
                    {
                        if (dateOfBirth.HasValue)
                        {
                            DateTime nonNullDob = dateOfBirth.Value;
                            currentPriceLevel = GetPriceLevelFromAge(configPriceLevels, allPriceLevels, dateForPriceCheck, currentPriceLevel, nonNullDob);

                            //If no memberPricelevel found choose default OR being default is not a valid pricelevel choose valid default
                            if (string.IsNullOrEmpty(currentPriceLevel))
                            {
                                currentPriceLevel = GetDefaultPriceLevel(siteId, memberCaptureDefaultPriceLevel, siteDefaultPriceLevel);

                                if (!configPriceLevels.Contains(currentPriceLevel))
                                {
                                    var res = allPriceLevels.Where(d => configPriceLevels.Contains(d.ID) && d.AgeRangeStart == 0 && d.AgeRangeEnd == 0).FirstOrDefault();
                                    if (res != null)
                                        currentPriceLevel = res.ID;
                                    else
                                        currentPriceLevel = configPriceLevels.First();
                                }
                            }
                        }
                    }
                }
            }
            // get default as last resort
            if (string.IsNullOrEmpty(currentPriceLevel))
            {
                currentPriceLevel = GetDefaultPriceLevel(siteId, memberCaptureDefaultPriceLevel, siteDefaultPriceLevel);
            }
            //Pass current price level and sub price level
            return PriceLevelFromSub(subPriceLevel, currentPriceLevel, useSubPriceLevel, exclusionList);
        }

        /// <summary>
        /// Searches all the price levels to return the best one for the date of birth.
        /// </summary>
        /// <param name="configPriceLevels">The config price levels.</param>
        /// <param name="allPriceLevels">All the price levels.</param>
        /// <param name="dateForPriceCheck">The activation start date can be used to adjust age.</param>
        /// <param name="fallbackPricelevel">The fallback pricelevel.</param>
        /// <param name="dob">The dob.</param>
        /// <returns>The Id of the correct price level.</returns>
        public static string GetPriceLevelFromAge(IEnumerable<string> configPriceLevels, IEnumerable<PriceLevelsInfo> allPriceLevels, DateTime dateForPriceCheck, string fallbackPricelevel, DateTime dob)
        {
            /* 
             * User has birthday, loop the configPriceLevels passed and keep track of it's age range
            */
            int age = dob.Age(dateForPriceCheck.Date);
            foreach (string cPriceLevel in configPriceLevels)
            {
                PriceLevelsInfo pli = allPriceLevels.FirstOrDefault(d => d.ID == cPriceLevel);

                var ageRangeEnd = pli.AgeRangeEnd == 0 ? 999 : pli.AgeRangeEnd; //Basically if age range is not set on the pricelevel set the upper bound to 999 as it prob refers to adult price
                if (pli.AgeRangeStart <= age && ageRangeEnd >= age)
                {
                    if (pli.AgeRangeStart > 0 || ageRangeEnd < 999)
                    {
                        //Price level in this iteration had a valid range so use it 
                        fallbackPricelevel = pli.ID;
                        break;
                    }
                    //Price level has no valid range ignore and continue through configPriceLevels, if the last one still has no valid range either use the default one, else use the one with the range
                }
            }
            return fallbackPricelevel;
        }

        /// <summary>
        /// Determines the default price level for a member.  Members can have their own default price level. Sites
        /// can also set a default price level.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="memberCaptureDefaultPriceLevel">The member default price level.</param>
        /// <param name="siteDefaultPriceLevel">The site default price level.</param>
        /// <returns>The default price level.</returns>
        private static string GetDefaultPriceLevel(string siteId, string memberCaptureDefaultPriceLevel, string siteDefaultPriceLevel)
        {
            if (string.IsNullOrEmpty(memberCaptureDefaultPriceLevel))
            {
                memberCaptureDefaultPriceLevel = string.IsNullOrEmpty(siteId) ? "" : siteDefaultPriceLevel;
            }
            return memberCaptureDefaultPriceLevel;
        }

        /// <summary>
        /// Picks the better price level from the subscription.
        /// </summary>
        /// <param name="subPriceLevel">The subscription price level.</param>
        /// <param name="currentPriceLevel">The member price level.</param>
        /// <param name="hasForcedPriceLevel">if set to <c>true</c> the subscription price level is forced.</param>
        /// <param name="exclusionList">The price levels exclued from the forced subscription price level selection.</param>
        /// <returns></returns>
        public static string PriceLevelFromSub(string subPriceLevel, string currentPriceLevel, bool hasForcedPriceLevel, IEnumerable<string> exclusionList)
        {
            if (!String.IsNullOrEmpty(subPriceLevel) && UseSubscriptionPriceLevel(currentPriceLevel, hasForcedPriceLevel, exclusionList))
                return subPriceLevel;
            return currentPriceLevel;
        }

        /// <summary>
        /// Determines whether the subscription price level should be used or not.
        /// </summary>
        /// <param name="memberPriceLevel">The member price level.</param>
        /// <param name="hasForcedPriceLevel">if set to <c>true</c> the subscription price level is forced.</param>
        /// <param name="exclusionList">The list of price levels to exclude from the forced subscription price level.</param>
        /// <returns></returns>
        public static bool UseSubscriptionPriceLevel(string memberPriceLevel, bool hasForcedPriceLevel, IEnumerable<string> exclusionList)
        {
            if (hasForcedPriceLevel && !String.IsNullOrEmpty(memberPriceLevel))
            {
                if (exclusionList != null)
                {
                    if (exclusionList.Contains(memberPriceLevel))
                    {
                        hasForcedPriceLevel = false;
                    }
                }
            }

            return hasForcedPriceLevel;
        }

        public static SuccessFailureWithMessage CourseTransferStopSubscriptionRenewal(CourseTransferStopSubscriptionRenewalRequest requestParameters)
        {
            Subscriptions subscription = new Subscriptions();
            SuccessFailureWithMessage result = subscription.CourseTransferStopSubscriptionRenewal(requestParameters);
            subscription.Dispose();
            return result;
        }
    }
}
