/*
 * Numbers each placeholder a ticket layout can fill, in ranges: member and address data 1 to 34
 * with sales at 52 and 53, products at 100 and 101, booking data 150 to 175 and 181, barcode and
 * image items at 105, 106, 182, 200 and 201, and user fields 204 to 253. No number is shared by
 * two names.
 */
namespace MeldaRen.Core.Constants
{
    public enum TicketPlaceHolder
    {
        #region Personal/Member Info
        /// <summary>
        /// Values 1 to 34 run without gaps; 35 to 51 belong to no member.
        /// </summary>
        ShortDate = 1,
        ShortTime = 2,
        FirstNames = 3,
        LastName = 4,
        Salutation = 5,
        Title = 6,
        MemberId = 7,
        StatusDescription = 8,
        LoyaltyPoints = 9,
        CardId = 10,

        HomeProperty = 11,
        HomeStreet = 12,
        HomeLocality = 13,
        HomeTown = 14,
        HomeRegion = 15,
        HomeCountry = 16,
        HomePostCode = 17,
        HomeTelephone = 18,
        HomeFax = 19,
        HomeEmail = 20,

        PriceLevelDescription = 21,
        BirthDateString = 22,
        JoinDateString = 23,

        WorkCompany = 24,
        WorkJobTitle = 25,
        WorkProperty = 26,
        WorkStreet = 27,
        WorkLocality = 28,
        WorkTown = 29,
        WorkRegion = 30,
        WorkCountry = 31,
        WorkPostcode = 32,
        WorkTelephone = 33,
        WorkFax = 34,
        /// <summary>
        /// Sales placeholders sit apart at 52 and 53, inside the member region.
        /// </summary>
        SalesReference = 52,
        SalesID = 53,
        #endregion

        /// <summary>
        /// Product placeholders start at 100; their reference forms, 105 and 106, are listed under
        /// Barcode/Images.
        /// </summary>
        ProductId = 100,
        ProductDesc = 101,
        /// <summary>
        /// Booking placeholders run 150 to 175, then BookingRef at 181 with its barcode form at
        /// 182.
        /// </summary>
        BookingId = 150,
        ActivityId = 151,
        ActivityDescription = 152,
        SwipeCheckPeriod = 153,
        BookingStartDate = 154,
        BookingStartTime = 155,
        BookingEndDate = 156,
        BookingEndTime = 157,
        DateBooked = 158,
        TimeBooked = 159,
        NonMemberFirstNames = 160,
        NonMemberLastName = 161,
        MemberInfo = 162,
        ActivityGroupID = 163,
        ActivityGroupDescription = 164,
        ActivityComments = 165,
        BookingComments = 166,
        ResourceProductId = 167,
        ResourceProductDesc = 168,
        PriceProductId = 169,
        PriceProductDesc = 170,
        ProductGroupId = 171,
        ProductGroupDesc = 172,
        MaxBookees = 173,
        MinBookees = 174,
        PartySize = 175,
        BookingRef = 181,

        #region Barcode/Images
        BarcodeText = 200,
        /// <summary>
        /// Region order does not follow value order: 106 and 105 sit here beside 200 and 201.
        /// </summary>
        ProductReferenceBarcode = 106,
        ProductReference = 105,
        BookingReferenceBarcode = 182,
        Bitmap = 201,
        #endregion

        #region User Fields
        /// <summary>
        /// UserFieldN is 203 plus N: UserField1 is 204 and UserField50 is 253.
        /// </summary>
        UserField1 = 204,
        UserField2 = 205,
        UserField3 = 206,
        UserField4 = 207,
        UserField5 = 208,
        UserField6 = 209,
        UserField7 = 210,
        UserField8 = 211,
        UserField9 = 212,
        UserField10 = 213,
        UserField11 = 214,
        UserField12 = 215,
        UserField13 = 216,
        UserField14 = 217,
        UserField15 = 218,
        UserField16 = 219,
        UserField17 = 220,
        UserField18 = 221,
        UserField19 = 222,
        UserField20 = 223,
        UserField21 = 224,
        UserField22 = 225,
        UserField23 = 226,
        UserField24 = 227,
        UserField25 = 228,
        UserField26 = 229,
        UserField27 = 230,
        UserField28 = 231,
        UserField29 = 232,
        UserField30 = 233,
        UserField31 = 234,
        UserField32 = 235,
        UserField33 = 236,
        UserField34 = 237,
        UserField35 = 238,
        UserField36 = 239,
        UserField37 = 240,
        UserField38 = 241,
        UserField39 = 242,
        UserField40 = 243,
        UserField41 = 244,
        UserField42 = 245,
        UserField43 = 246,
        UserField44 = 247,
        UserField45 = 248,
        UserField46 = 249,
        UserField47 = 250,
        UserField48 = 251,
        UserField49 = 252,
        UserField50 = 253
        #endregion
    }
}
