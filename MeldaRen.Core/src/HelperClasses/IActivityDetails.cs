using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using static MeldaRen.Core.HelperClasses.ActivityDetails;
using static MeldaRen.Core.Buisness.Product;
using System.Linq;
using Product = MeldaRen.Core.Buisness.Product;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Contract for an activity's settings and the filtering of its bookable products.
    /// </summary>
    public interface IActivityDetails
    {
        #region Properties

        /// <summary>
        /// Type of the activity
        /// </summary>
        ActivityType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum number of bookees that can be added to an activity at one time.
        /// </summary>
        int MaxBookees
        {
            get;
            set;
        }

        /// <summary>
        /// Same check as the overload that takes a product list, but the products come from the
        /// object pool.
        /// </summary>
        bool AreProductsAllowedOnRestriction(Member memberDetails, DateTime dateTime, ProductObjectPool productObjectPool, out SlotDetailedStatus detailedStatus, bool isAnonymousMode = false);

        /// <summary>
        /// This method is used to make sure, the products belonging to the received activity correspond to the Booking sheet type and site.
        /// This is achieved by filtering and keeping only the correct products.
        /// </summary>
        bool PopulateProducts();
        /// <summary>
        /// This method is used to make sure, the products belonging to the received activity correspond to the Booking sheet type and site.
        /// This is achieved by filtering and keeping only the correct products.E.g. Sport Hall side A, B or C;Sports Hall Side A & B; Entire Sports Hall.
        /// In the ProductsList, filtering is applied for:
        /// 1. set Total Number of Lanes/Side for an Activity
        /// 2. the required LaneWidth of a Room or Space depending on the Lane/Hall selection made.E.g. is 4 lanes are required, but only 3 lanes are available in the room then the end user cannot go past the available lanes.
        /// 3. the required height of a Room or Space depending on the Lane/Hall selection made.E.g. the settings for hall which has A and B side are .0 and  the Setting 미**** for Hall which hase A and BH is 0.25 mtrs.Therefore Any Activity which is scheduled in Booking Sheet
        /// Area with an A and B side and needs a minimum Ceiling Height of 7m will be restricted from making lane booking of side A or B.
        /// 4. the required weight of a Room or Space depending on the Lane/Hall selection made.E.g. the settings for hall which has A and B side are .0 and  the Setting 미**** for Hall which hase A and BH is 0.25 mtrs.Therefore Any Activity which is scheduled in Booking Sheet
        /// Area with an A and B side and needs a minimum Ceiling Height of 7m will be restricted from making lane booking of side A or B.
        /// 5. the required Primary and Secondary Sub Categories which has been setup for the Room or Space restricts the activities , based on the Activity type's primary and Secondary sub categories.
        /// </summary>
        /// <returns>The filtered products.</returns>
        List<Product> PopulateProducts(List<Product> givenProducts, DateTime selectedStartDate, Member memberDetails, bool isInfringe, ProductObjectPool productObjectPool, string siteID);
        /// <summary>
        /// This method is used to build all the settings values for an activity.
        /// Need to use methods BuildActivityDetailsFromXML, BuildActivityDetailsFromDb,
        /// BuildActivityDetailsFromDb_FromOfflineData to build activity from
        /// database or offline data.
        /// </summary>
        /// <returns>Whether activity details were built successfully or not.</returns>
        bool PopulateActivityDetails();
        /// <summary>
        /// This method is used to filter our the products for  and set number of Lanes/Side for a Activity, and set number of Lanes/Side for an Activity, the LaneWidth of a Room or Space for an Activity, required height of a Room or Space for an Activity
        /// based on teh valid activity length.
        /// </summary>
        bool PopulateProducts(List<string> filteredResourceProducts);

        /// <summary>
        /// This method is used to filter our the products for  and set number of Lanes/Side for a Activity, and set number of Lanes/Side for an Activity, the LaneWidth of a Room or Space for an Activity, required height of a Room or Space for an Activity
        /// based on teh valid activity length.
        /// </summary>
        bool PopulateProducts(List<string> filteredResourceProducts, ref ProductObjectPool productObjectPool);

        /// <summary>
        /// List of products register under the activity
        /// </summary>
        List<Product> ProductsList
        {
            get;
            set;
        }
        /// <summary>
        /// SiteID where the activity is created
        /// </summary>
        string SiteID
        {
            get;
            set;
        }
        /// <summary>
        /// Duration of the activity in minutes
        /// </summary>
        int Duration
        {
            get;
            set;
        }
        /// <summary>
        /// ID of the activity
        /// </summary>
        string ID
        {
            get;
            set;
        }
        /// <summary>
        /// Whether the member is allowed to book the given activity.
        /// It takes in the list of products to calculate permission levels taking
        /// out any infringement restrictions.
        /// </summary>
        bool AreProductsAllowedOnRestriction(Member memberDetails, DateTime dateTime, List<Product> list, out SlotDetailedStatus detailedStatus, bool isAnonymousMode = false);

        /// <summary>
        /// Start frequency for the activity. This is read as the time in minutes
        /// from which new slots of the class will start booking. 0 means all slots.
        /// E.g. If this value is 10, the new slots will start booking for 9th minute (count starts from 0th minute as the starting slot)
        /// </summary>
        int StartFrequency
        {
            // A value of 0 means every slot, and a value of 10 means the new slots start booking
            // from the 9th minute counted from 0.
            get;
            set;
        }

        #endregion
    }
}
