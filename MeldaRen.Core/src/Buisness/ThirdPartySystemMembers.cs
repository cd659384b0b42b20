/*
 * Registers and unregisters member ids for a named third-party system through the data layer. Only
 * positive ids are sent. SplitInParts packs them into comma-separated strings of bounded length,
 * with one data call per string, and the first SqlAppException ends the loop as a failure. Adding
 * also reports, as DoneWithErrors, whatever the data layer returns per chunk along with the zero
 * and negative input ids.
 */
using System;
using MeldaRen.Core.Errors;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Text;
using MeldaRen.Core.Utilities;
using System.Linq;

namespace MeldaRen.Core.Buisness
{
    public class ThirdPartySystemMembers
    {
        int varCharSize = 4000;
        /// <summary>
        /// Add Members to THirdPartySystem
        /// </summary>
        /// <param name="thirdPartySystemName"></param>
        /// <param name="memberIds">Members Id to add</param>
        /// <returns></returns>
        public SuccessFailureWithMessage AddThirdPartySystemMembers(string thirdPartySystemName, int[] memberIds)
        {
            var dt = new Data.ThirdPartySystemMembers();
            StringBuilder invalidNonMemberIds = new StringBuilder();

            // Zero and negative ids are never sent; when none are positive the loop is skipped,
            // which also keeps SplitInParts from throwing on an empty array.
            if (memberIds.Where(a => a > 0).Count() > 0)
            {
                foreach (var ids in SplitInParts(memberIds.Where(a => a > 0).ToArray(), varCharSize))
                {
                    try
                    {
                        // Each chunk's return value is appended as is, with no separator, and is
                        // later reported as ids that were not registered.
                        invalidNonMemberIds.Append(dt.AddThirdPartySystemMembers(thirdPartySystemName, ids));
                    }
                    catch (SqlAppException sae)
                    {
                        return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.CustomErrorMessage, sae.Message));
                    }
                }
            }
            string nonMemberIdError = string.Empty;
            if (memberIds.Where(a => a == 0).Count() > 0) nonMemberIdError = "Non-Member cannot be registered";
            // Negative ids are listed back unsent; for input {5, -3, 0, -8} this gives "-3,-8".
            var invalidMemberIds = string.Join<string>(",", memberIds.Where(a => a < 0).Select(b=> b.ToString()).ToArray());
            if (!string.IsNullOrEmpty(invalidNonMemberIds.ToString()) || !string.IsNullOrEmpty(invalidMemberIds))
            {
                // Example: data returned "7" and the input held -3 and a zero, giving "Invalid
                // Member Id's not registered are : '7,-3'. Non-Member cannot be registered"; with
                // nothing returned the quoted list starts with a comma.
                nonMemberIdError = string.Format("Invalid Member Id's not registered are : '{0}'{1}", invalidNonMemberIds.ToString() + (string.IsNullOrEmpty(invalidMemberIds) ? string.Empty : "," + invalidMemberIds), string.IsNullOrEmpty(nonMemberIdError) ? string.Empty : ". " + nonMemberIdError);
            }
            return (!string.IsNullOrEmpty(nonMemberIdError)) ? new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.DoneWithErrors, nonMemberIdError), SuccessFailure.DoneWithErrors) : new SuccessFailureWithMessage();
        }

        /// <summary>
        /// Remove Members from THirdPartySystem
        /// </summary>
        /// <param name="thirdPartySystemName"></param>
        /// <param name="memberIds">Members Id to remove</param>
        /// <returns></returns>
        public SuccessFailureWithMessage RemoveThirdPartySystemMembers(string thirdPartySystemName, int[] memberIds)
        {
            var dt = new Data.ThirdPartySystemMembers();
            // Unlike adding, the data call's result is ignored, so zero and negative ids are
            // dropped and not reported.
            if (memberIds.Where(a => a > 0).Count() > 0)
            {
                foreach (var ids in SplitInParts(memberIds.Where(a => a > 0).ToArray(), varCharSize))
                {
                    try
                    {
                        dt.RemoveThirdPartySystemMembers(thirdPartySystemName, ids);
                    }
                    catch (SqlAppException sae)
                    {
                        return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.CustomErrorMessage, sae.Message));
                    }
                }
            }
            return new SuccessFailureWithMessage();
        }

        /// <summary>
        /// Split IDs as long as any part doesn't exceed part length
        /// </summary>
        /// <param name="ids">Ids to be spliter</param>
        /// <param name="partLength">part length allowed</param>
        /// <returns></returns>
        private static IEnumerable<String> SplitInParts(int[] ids, int partLength)
        {
            // In an iterator these checks run only when the caller's foreach starts enumerating.
            if (ids == null || ids.Length < 1)
                throw new ArgumentNullException("Ids");
            if (partLength <= 0)
                throw new ArgumentException("Part length has to be positive.", "partLength");

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ids.Length; i++)
            {
                // Flushes before appending when the id's digits plus the chunk length reach
                // partLength, not counting the comma. With partLength 5 and ids {12, 345}, "12" is
                // kept, then 3 + 2 = 5 flushes "12" and "345" starts the next chunk.
                if ((ids[i].ToString().Length + sb.Length) >= partLength)
                {
                    yield return sb.ToString();
                    sb.Clear();
                }
                if (sb.Length == 0)
                    sb.Append(ids[i].ToString());
                else
                    sb.Append("," + ids[i].ToString());
                // The remaining chunk is yielded on the final index.
                if (i == ids.Length - 1)
                {
                    yield return sb.ToString();
                }
            }
        }
    }
}
