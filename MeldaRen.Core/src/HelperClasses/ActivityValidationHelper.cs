/*
 * Checks a set of selected product ids against an activity's product list in two passes. The first
 * pass rejects any id that the activity's ProductsList does not contain. The second pass looks
 * only at products with a non-blank ResourceGroupID, keeps the groups holding more than one such
 * product, and requires exactly one selected id in each of those groups. On the first failure it
 * sets the ref errorMessage and returns false; otherwise it returns true.
 */
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    public class ActivityValidationHelper
    {
        public static bool ValidateActivityResourceProducts(ActivityDetails activityDetails, string[] productIds, ref MeldaRen.Core.Errors.ErrorMessage errorMessage)
        {
            int count = 0;

            if (productIds != null && productIds.Length > 0) //there are resource products in this class
            {
                foreach (string productId in productIds)
                {
                    // Matching is exact string equality, so an id that differs only in case counts
                    // as absent and fails the check.
                    count = activityDetails.ProductsList.Where(p => p.ProductID == productId.ToString()).Count(); //determines if that product belongs to this class

                    if (count == 0) //if it doesn't, the product must not belong to this Class.
                    {
                        errorMessage = new MeldaRen.Core.Errors.ErrorMessage(Errors.CustomErrorMessages.WrongProductListForActivity, productId);
                        return false;
                    }
                }
            }

            // Products with a null ResourceGroupID are skipped.
            List<Buisness.Product> resourseProductList = activityDetails.ProductsList.Where(p => p.ResourceGroupID != null && p.ResourceGroupID.Trim() != string.Empty).ToList();

            List<string> resourseGroupList = (from a in resourseProductList select a.ResourceGroupID).Distinct().ToList();
            List<string> result = new List<string> { };

            foreach (string resourceGroup in resourseGroupList)
            {
                // Groups with a single product are never checked: group A holding only P1 passes
                // whether or not P1 is selected.
                count = resourseProductList.Where(p => p.ProductID != null && p.ResourceGroupID.ToLower() == resourceGroup.ToLower()).Count();

                if (count > 1)
                    result.Add(resourceGroup);
            }

            foreach (string resourceGroup in result)
            {
                IEnumerable<Buisness.Product> productRows = resourseProductList.Where(p => p.ResourceGroupID == resourceGroup);
                if (productRows != null && productRows.Count() > 0)
                {
                    IEnumerable<Buisness.Product> resourceproductlist = productRows.Where(p => p.ProductID != null && productIds != null && productIds.Contains(p.ProductID));
                    count = resourceproductlist.ToList().Count;
                    // Zero and several both fail. For group A with P1 and P2, {P1} passes, while
                    // {} or {P1, P2} fails. A null productIds also fails here.
                    if (count != 1)
                    {
                        errorMessage = new MeldaRen.Core.Errors.ErrorMessage(Errors.CustomErrorMessages.OnlyOneResourceProductCanBeSelectedFromEachResourceGroup);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
