/*
 * Gives the internal error codes readable names, each with an explicit integer value, grouped
 * loosely by tens in regions. The numbers, not the declaration order or the region labels, define
 * each code, so reordering members keeps their values. Values jump in steps and leave gaps, such
 * as 3 to 9.
 */
namespace MeldaRen.Core.Errors
{
    /// <summary>
    /// A more descriptive emumeration for the internal MeldaRen error codes.
    /// </summary>
    public enum CustomErrorMessages
    {
        #region 0's
        /// <summary>
        /// Zero is the default value of this enum, so an unset CustomErrorMessages field or
        /// variable reads as UnknownError.
        /// </summary>
        UnknownError = 0,
        DoneWithErrors = 1,
        ArchivedMemberNotSupported = 2,
        #endregion
        #region 10's
        WrongProductListForActivity = 10,
        RedundantResourceProductForActivity = 11,
        RetailProductProvidedForActivity = 12,
        NoResourceProductGroupsLinkedToActivity = 13,
        OnlyOneResourceProductAllowedForActivity = 14,
        SelectOnlyOneResourceProduct = 15,
        NoResourceProductGroupsHavingMoreThanOneProducts = 16,
        SpecifyResourceProductsOfResourceProductGroup = 17,
        EmptyProductListForActivity = 18,
        ResourceProductGroupWithMoreThanOneResourceProduct = 19,
        #endregion
        #region 30's
        NoSlotsInTimeSpanSpecified = 30,
        /// <summary>
        /// NoReservationBookingDetailsForTimeSpan is 40 even though it sits in the 30's region,
        /// because region labels never set values.
        /// </summary>
        NoReservationBookingDetailsForTimeSpan = 40,
        NoReservationBookingDetailsForMember = 41,
        #endregion

        #region 40 - 50
        /// <summary>
        /// Codes 42 to 44 follow 41 directly, so the 40's numbers span two regions.
        /// </summary>
        EntryPointRestrictionForSite = 42,
        EntryPointRestrictionForProducts = 43,
        EntryPointNotFound = 44,
        #endregion
        #region 50's
        /// <summary>
        /// The 50's start at 51; 50 is unused.
        /// </summary>
        ActivityFull = 51,
        ResourceProductMoreThanOnceOccurrenceInActivity = 52,
        NoRetailProductsAllowed = 53,
        OnlyOneResourceProductCanBeSelectedFromEachResourceGroup = 54,
        CannotMakeSelectionFromActivityHavingOnlyOneResourceProduct = 55,
        ResourceProductsNotPartOfAnyResourceGroupProvided = 56,
        #endregion
        #region 60
        MemberNotPermittedToBookActivityDueToEntryPointRestriction = 60,
        #endregion
        #region 70
        MemberNotPermittedToBookActivityAtThisTime = 70,
        #endregion
        /// <summary>
        /// ActivityIdDoesNotExist, 80, sits outside any region.
        /// </summary>
        ActivityIdDoesNotExist = 80,
        #region 90's
        ExceptionOccured = 90,
        ExceptionOccuredWhileSaving = 91,
        /// <summary>
        /// NullEmptyValues is 99, which leaves 92 to 98 unused in this group.
        /// </summary>
        NullEmptyValues = 99,
        #endregion
        #region 100's
        BookingNotFound = 100,
        SiteNotFound = 110,
        CancelActivityFailed = 120,
        CancelClassFailed = 130,
        CancelCourseFailed = 140,
        WithinCutOffPeriod = 150,
        BookingAlreadyPaidFor = 160,
        BookingPartiallyPaidFor = 170,
        CanNotAction = 180,
        ReservationRestriction = 190,
        CourseInvoicePaid = 200,
        #endregion
        #region 210+
        /// <summary>
        /// 210 is the only member of its region.
        /// </summary>
        CouldNotDishonour = 210,
        #endregion

        #region 220's
        ValidationMaxLength = 220,
        ValidationMinLength = 221,
        ValidationFieldRequired = 222,
        ValidationFieldProhibited = 223,
        ValidationMaxValue = 224,
        ValidationMinValue = 225,
        NumericValueRequiredForField = 226,
        InvalidCardNumber = 227,
        InvalidInput = 228,
        /// <summary>
        /// Codes 230 to 246 share the 220's region, and 234 and 235 are declared after 243. Check
        /// every existing value before adding a code, because C# accepts two members with the same
        /// number, and converting that number back to a name then gives either one.
        /// </summary>
        FailedToSave = 230,
        CustomErrorMessage = 231,
        DuplicateSubscription = 232,
        ProductPurchaseNotAllowed = 233,
        /// <summary>
        /// 'x' is not found in 'y'
        /// E.g. MemberNo is not found
        /// </summary>
        IdentifierNotFound = 240,
        /// <summary>
        /// None or more than one parameter is specified
        /// </summary>
        ExactlyOneOfParametersRequired = 241,
        /// <summary>
        /// Parameter A is required if B is supplied
        /// </summary>
        ParameterARequiredIfBSupplied = 242,
        /// <summary>
        /// Parameter A is prohibited if B is supplied
        /// </summary>
        ParameterAProhibitedIfBSupplied = 243,
        SpecificProductPurchaseNotAllowed = 234,
        DateTimeFormatExceptionMessage = 235,
        NonMembersNotAllowed = 244,
        NotSupported = 245,
        NotImplemented = 246,
        #endregion
        #region 260+
        EntityNotAssociatedToMember = 260,
        #endregion
        #region 270's
        InvoiceAlreadyPaid = 270,
        #endregion
        #region 280+
        AccountTypeNotSupportedForSplitPayments = 280,
        #endregion
        #region 290+
        SubscriptionRestrictionOnProduct = 290,
        GenderRestrictionOnProduct = 291,
        AdvanceBookingPeriod = 292,
        #endregion
        #region 300's
        AlreadyAPrimary = 300,
        MemberNotLinked = 301,
        SharedFromOrPaidByPrimarySub = 302,
        SharedAddress = 303,
        SharedSubAndAddress = 304,
        #endregion
        #region 310's
        /// <summary>
        /// The last member has no trailing comma, so adding a member after it needs one.
        /// </summary>
        PromotionCodeNotValid = 310
        #endregion
    }
}
