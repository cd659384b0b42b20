using System;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using System.Collections.Generic;
using MeldaRen.Core.HelperClasses;
using System.Data;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Loads a product's gender and subscription-type restrictions once, at construction, and
    /// answers whether a given member may book it. A null SubsRestrictionList marks a failed load
    /// rather than "no restrictions".
    /// </summary>
    public class ProductRestrictions : BaseBusinessObject
    {
        private string _productID = string.Empty;

        #region Getter/Setter

        public string ProductID
        {
            get { return _productID; }
        }

        /// <summary>
        /// Gets or sets the subs restriction list.
        /// </summary>
        /// <value>The subs restriction list.</value>
        public List<string> SubsRestrictionList
        {
            get { return _subsRestrictionList; }
            set { _subsRestrictionList = value; }
        }

        /// <summary>
        /// Gets or sets the type of the restricted gender.
        /// </summary>
        /// <value>The type of the restricted gender.</value>
        public GenderType RestrictedGender
        {
            get { return _restrictedGender; }
            set { _restrictedGender = value; }
        }

        #endregion

        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private List<string> _subsRestrictionList = new List<string>();
        private GenderType _restrictedGender = GenderType.Unknown;

        private IProductData _productData;

        /// <summary>
        /// Get the product data object.
        /// </summary>
        /// <returns></returns>
        public IProductData GetProductData()
        {
            // Creates the data object lazily and caches it. A null server name selects the
            // parameterless Products, so the constructors without connection details use that one.
            return _productData ?? (_productData = 
                _serverName == null ? 
                    new Data.Products() as IProductData : 
                    new Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductRestrictions"/> class.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        public ProductRestrictions(string productID)
        {
            _productID = productID;

            // On a failed load the list is set to null. IsProductAllowedOnRestriction then refuses
            // every logged-on member, while both subscription checks treat null as unrestricted
            // and allow.
            if (PopulateProductRestrictionList(null) == false)
            {
                _subsRestrictionList = null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductRestrictions"/> class.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <param name="dbName">Name of the db.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <param name="useTrustedSecurity">if set to <c>true</c> [use trusted security].</param>
        /// <param name="applicationName">Name of the application.</param>
        public ProductRestrictions(string productID, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) 
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            _productID = productID;
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            if (PopulateProductRestrictionList(null) == false)
            {
                _subsRestrictionList = null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductRestrictions"/> class.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <param name="productData"></param>
        public ProductRestrictions(string productID, IProductData productData)
        {
            _productID = productID;
            if (PopulateProductRestrictionList(productData) == false)
            {
                _subsRestrictionList = null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductRestrictions"/> class.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <param name="productData"></param>
        /// <param name="dbName">Name of the db.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <param name="useTrustedSecurity">if set to <c>true</c> [use trusted security].</param>
        /// <param name="applicationName">Name of the application.</param>
        public ProductRestrictions(string productID, IProductData productData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            _productID = productID;
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            if (PopulateProductRestrictionList(productData) == false)
            {
                _subsRestrictionList = null;
            }
        }

        /// <summary>
        /// Returns false when the restriction table has no rows or RestrictGender cannot be read as
        /// a byte; the caller then nulls the list. The gender is taken from the first row only, so
        /// every row is assumed to carry the same product-level value.
        /// </summary>
        private bool PopulateProductRestrictionList(IProductData productData)
        {
            DataTable product = null;

            // A data object passed in is used for this load only and is not cached, so
            // GetProductData may still create its own later.
            IProductData dataObject = productData ?? this.GetProductData();

            product = dataObject.GetProductRestrictions(this._productID);

            try
            {
                // An empty table makes Rows[0] throw, and a DBNull value makes Convert.ToByte
                // throw. Both end in the catch, so the product is treated as failed rather than
                // unrestricted.
                this._restrictedGender = (GenderType)Convert.ToByte(product.Rows[0]["RestrictGender"]);
            }
            catch (Exception err)
            {
                AppException.LogError(string.Format("Error converting RestrictGender in PopulateProductRestrictionList for product {0}", this._productID), err);
                return false;
            }

            // Cleared so that a repeated load does not append duplicate type ids.
            _subsRestrictionList.Clear();

            foreach (DataRow row in product.Rows)
            {
                string subscirptionTypeId = Convert.ToString(row["SubscriptionTypeID"]);

                // Convert.ToString turns DBNull into an empty string, so rows without a
                // subscription type add nothing. A product whose rows all lack one ends with an
                // empty list, which means "no subscription restriction".
                if (!string.IsNullOrEmpty(subscirptionTypeId))
                    this._subsRestrictionList.Add(subscirptionTypeId);
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is member allowed on restriction] [the specified member details].
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <param name="dateTime">The date time.</param>
        /// <param name="detailedStatus">
        ///     Will be <see cref="SlotDetailedStatus.NoStatus"/> if the restricted product is available for the member,
        ///     Will be <see cref="SlotDetailedStatus.GenderRestriction"/> if only the gender restriction applies preventing access to the slot,
        ///     Will be <see cref="SlotDetailedStatus.SubscriptionTypeRestriction"/> if the gender restriction passes but the member is not subscribed to the slot type,
        ///     Will be <see cref="SlotDetailedStatus.NoStatus"/> if the restricted product is available for the member in anonymous mode,
        ///     Otherwise there is a discrepancy with the logic that determines what status should be set.
        /// </param>
        /// <param name="isAnonymousMode">Will be set to true if the member is not logged on.</param>
        /// <returns></returns>
        public bool IsProductAllowedOnRestriction(Member memberDetails, DateTime dateTime, out SlotDetailedStatus detailedStatus, bool isAnonymousMode = false)
        {
            // Stays NoStatus on every allowed path and also on the null-list refusal, so callers
            // can't tell a load failure from success by status alone.
            detailedStatus = SlotDetailedStatus.NoStatus;

            if (isAnonymousMode)
            {
                return true;
            }
            else
            {
                if (_subsRestrictionList == null)
                {
                    return false;
                }

                // The gender check runs only when both the product and the member have a known
                // gender; Unknown on either side passes.
                if (GenderType.Unknown != _restrictedGender && GenderType.Unknown != memberDetails.Gender)
                {
                    if (_restrictedGender != memberDetails.Gender)
                    {
                        detailedStatus = SlotDetailedStatus.GenderRestriction;
                        return false;
                    }
                }

                // An empty list allows any member who passed the gender check, including one with
                // no subscriptions.
                if (_subsRestrictionList == null || _subsRestrictionList.Count <= 0)
                {
                    return true;
                }

                if (memberDetails.MemberSubscriptions.Count <= 0)
                {
                    detailedStatus = SlotDetailedStatus.SubscriptionTypeRestriction;
                    return false;
                }

                // Matches on SubTypeId, so a member holding two subscriptions of one restricted
                // type yields two candidates. Any one that is valid at dateTime is enough to
                // allow.
                var matchingSubscriptions =
                    memberDetails.MemberSubscriptions
                    .Join(_subsRestrictionList, memberSub => memberSub.SubTypeId,productSub=>productSub, (memberSub, productSub) => new { memberSub, productSub })
                    .Where(a => SlotWorkHelper.IsSubscriptionValid(dateTime, dateTime, SlotWorkHelper.ConvertToValidSubscriptionForMember(a.memberSub,dateTime,dateTime,dateTime),false)).Select(a => a.memberSub);

                if (matchingSubscriptions.Count() <= 0)
                {
                    detailedStatus = SlotDetailedStatus.SubscriptionTypeRestriction;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gender check delegated to SlotWorkHelper. The restrictedGender argument is passed
        /// through by reference for that helper to fill.
        /// </summary>
        public bool IsProductAllowedOnGenderRestriction(IMember memberDetails, ref GenderType restrictedGender, ApplicationFacingType facingType)
        {
            GenderType genderCheck = memberDetails.Gender;

            // timed out sessions can have the wrong gender
            if (memberDetails.MemberId == 0)
            {
                genderCheck = GenderType.Unknown;
            }

            return SlotWorkHelper.IsValidGender(_restrictedGender, genderCheck, out restrictedGender, facingType);
        }

        /// <summary>
        /// For each restricted type, only the first member subscription of that type is examined.
        /// The member is allowed if any restricted type passes, and the ref list then ends empty.
        /// When access is refused it lists the type ids blocking it.
        /// </summary>
        public bool IsProdcutAllowedOnSubscriptionRestriction(IMember memberDetails, DateTime bookingDate, ref List<string> subscriptionRestrictions)
        {
            var allowProduct = true;
            if (_subsRestrictionList != null && _subsRestrictionList.Count > 0)
            {
                if (memberDetails.MemberSubscriptions != null && memberDetails.MemberSubscriptions.Count > 0)
                {
                    // Cleared only on this branch. The no-subscriptions branch replaces the list
                    // instead, so its earlier contents never merge with the result.
                    subscriptionRestrictions.Clear();

                    bool allowProductOnUnpaidSub = false;

                    foreach (var subTypeId in _subsRestrictionList)
                    {
                        var memberType = subTypeId;
                        // With several subscriptions of one type, the order of MemberSubscriptions
                        // decides which one is judged.
                        var matchedSub = memberDetails.MemberSubscriptions.Where(s => s.SubTypeId == memberType).FirstOrDefault();
                        if (matchedSub == null)
                        {
                            subscriptionRestrictions.Add(memberType);
                            continue;
                        }

                        bool isCurrentSub = matchedSub.IsCurrentSub(bookingDate);

                        if (isCurrentSub)
                        {
                            bool isUnpaid = matchedSub.Unpaid(bookingDate);

                            // An unpaid but current subscription still allows booking when it is
                            // collected externally or by EFT. Any other collection method records
                            // the type as a restriction.
                            if (isUnpaid)
                            {
                                // external and eft allowed on unpaid subscribers

                                switch (matchedSub.CollectioninterfaceInd)
                                {
                                    case Constants.Subscriptions.CollectionInterfaceInd.External:
                                    case Constants.Subscriptions.CollectionInterfaceInd.EFT:
                                        {
                                            allowProductOnUnpaidSub = true;
                                        } break;
                                    default:
                                        {
                                            subscriptionRestrictions.Add(matchedSub.SubTypeId);
                                        } break;
                                }
                            }
                            else
                            {
                                // paid up to date members with a subscription to this product are allowed to book 
                                // product regardless of the future subscriptions they might have

                                allowProductOnUnpaidSub = true;
                            }
                        }
                        else
                        {
                            subscriptionRestrictions.Add(matchedSub.SubTypeId);
                        }
                    }

                    // One qualifying restricted type is enough: clearing here turns the per-type
                    // checks into an OR, however many other types failed.
                    if (allowProductOnUnpaidSub)
                    {
                        subscriptionRestrictions.Clear();
                    }

                    // Example: restrictions {A, B}, A current and paid, B missing. B is added and
                    // then cleared, so the product is allowed.
                    allowProduct = (subscriptionRestrictions.Count <= 0);
                }
                else
                {
                    // The caller receives a copy of this object's list, so changing the
                    // returned list leaves the stored restrictions intact.
                    subscriptionRestrictions = new List<string>(_subsRestrictionList);
                    allowProduct = false;
                }
            }

            return allowProduct;
        }

        /// <summary>
        /// Check that a member is allowed to access a product given the products member subscription restrictions.
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <param name="bookingDate">The date time.</param>
        /// <param name="subscriptionRestrictions">A list that will be populated with the subscriptions required to access the slot if applicable.</param>
        /// <returns>True if the slot is accesible by the member, else false.</returns>
        internal bool IsProductAllowedOnSubscriptionRestriction(IMember memberDetails, DateTime bookingDate, ref List<string> subscriptionRestrictions)
        {
            var allowProduct = true;
            if (_subsRestrictionList != null && _subsRestrictionList.Count > 0)
            {
                if (memberDetails.MemberSubscriptions != null && memberDetails.MemberSubscriptions.Count > 0)
                {
                    subscriptionRestrictions.Clear();

                    bool allowProductOnUnpaidSub = false;

                    foreach (var subTypeId in _subsRestrictionList)
                    {
                        //Check for any subscriptions to this product type
                        var memberType = subTypeId;
                        // ToList never returns null, so only the Count test is effective.
                        var subscriptions = memberDetails.MemberSubscriptions.Where(s => s.SubTypeId == memberType).ToList();
                        if (subscriptions == null || subscriptions.Count == 0)
                        {
                            subscriptionRestrictions.Add(memberType);
                            continue;
                        }

                        // Stops at the first subscription of this type valid at bookingDate; later
                        // ones are not inspected.
                        for (var i = 0; i < subscriptions.Count(); i++)
                        {
                            //Check if the subscription is valid right now.
                            var subscriptionIsValid = SlotWorkHelper.IsSubscriptionValid(
                                                                bookingDate, 
                                                                bookingDate, 
                                                                SlotWorkHelper.ConvertToValidSubscriptionForMember(
                                                                    subscriptions[i], 
                                                                    bookingDate, 
                                                                    bookingDate, 
                                                                    bookingDate),
                                                                false);

                            if (subscriptionIsValid)
                            {
                                // paid up to date members with a subscription to this product are allowed to book 
                                // product regardless of the future subscriptions they might have
                                allowProductOnUnpaidSub = true;
                                break;
                            }
                        }
                        subscriptionRestrictions.Add(subTypeId);
                    }

                    // As in the public variant, a single valid subscription of any restricted type
                    // clears every recorded type and allows the booking.
                    if (allowProductOnUnpaidSub)
                    {
                        subscriptionRestrictions.Clear();
                    }

                    allowProduct = (subscriptionRestrictions.Count <= 0);
                }
                else
                {
                    // Returns a copy of the internal list, so every restricted type is reported as
                    // required. As in the public variant, the stored list is not shared.
                    subscriptionRestrictions = new List<string>(_subsRestrictionList);
                    allowProduct = false;
                }
            }

            return allowProduct;
        }
    }
}
