/*
 * Numbers each member field a screen profile can hold, grouped into ranges: identity fields 0 to
 * 8, home details from 0x65 (101), work details from 0x97 (151), account and login fields from
 * 0xc9 (201), user fields from 0x12d (301) and marketing flags from 0x191 (401). Values mix hex
 * and decimal but stay consecutive within each range.
 */
namespace MeldaRen.Core.Constants
{
    public enum ScreenProfileFieldModel
    {
        /// <summary>
        /// Identity fields take 0 to 8 with no gaps.
        /// </summary>
        ID                  = 0,
        LastName            = 1,
        FirstNames          = 2,
        Salutation          = 3,
        BirthDate           = 4,
        JoinDate            = 5,
        PriceLevelID        = 6,
        StatusID            = 7,
        TitleID             = 8,
        /// <summary>
        /// Home fields run 0x65 to 0x70, that is 101 to 112, with the inherit flag first.
        /// </summary>
        InheritHomeAddress  = 0x65,
        HomePostCode        = 0x66,
        HomeProperty        = 0x67,
        HomeStreet          = 0x68,
        HomeLocality        = 0x69,
        HomeTown            = 0x6a,
        HomeRegion          = 0x6b,
        HomeCountry         = 0x6c,
        HomeTelephone       = 0x6d,
        HomeFax             = 0x6e,
        HomeEmail           = 0x6f,
        MobileTelephone     = 0x70,
        /// <summary>
        /// Work fields run 151 to 165; WorkProperty is written as 160, which is 0xa0, so the run
        /// has no gap.
        /// </summary>
        InheritWorkAddress  = 0x97,
        WorkCompany         = 0x98,
        WorkJobTitle        = 0x99,
        WorkDepartment      = 0x9a,
        WorkTelephone       = 0x9b,
        WorkTelephoneExtension = 0x9c,
        WorkFax             = 0x9d,
        WorkEmail           = 0x9e,
        WorkPostCode        = 0x9f,
        WorkProperty        = 160,
        WorkStreet          = 0xa1,
        WorkLocality        = 0xa2,
        WorkTown            = 0xa3,
        WorkRegion          = 0xa4,
        WorkCountry         = 0xa5,
        /// <summary>
        /// Account and login fields run 201 to 215, switching from hex to decimal at 210, which is
        /// 0xd2.
        /// </summary>
        PrimaryAddressInd   = 0xc9,
        CardID              = 0xca,
        CardRequiredInd     = 0xcb,
        SiteID              = 0xcc,
        UserID              = 0xcd,
        LoyaltyPoints       = 0xce,
        PIN                 = 0xcf,
        IgnorePrimarySubsInd    = 0xd0,
        IgnoreCorporateSubsInd  = 0xd1,
        CorporateContactInd     = 210,
        WebLoginAttempts        = 211,
        InheritCCWorkAddress    = 212,
        KioskLoginAttempts      = 213,
        LoginID = 214,
        Password = 215,        
        /// <summary>
        /// UserFieldN is 300 plus N: UserField1 is 0x12d, or 301, and UserField50 is 350; the
        /// decimal entries 310, 320, 330 and 350 fall in the same run.
        /// </summary>
        UserField1  = 0x12d,
        UserField2  = 0x12e,
        UserField3  = 0x12f,
        UserField4  = 0x130,
        UserField5  = 0x131,
        UserField6  = 0x132,
        UserField7  = 0x133,
        UserField8  = 0x134,
        UserField9  = 0x135,
        UserField10  = 310,
        UserField11  = 0x137,
        UserField12  = 0x138,
        UserField13  = 0x139,
        UserField14  = 0x13A,
        UserField15  = 0x13B,
        UserField16  = 0x13C,
        UserField17  = 0x13D,
        UserField18  = 0x13E,
        UserField19  = 0x13F,
        UserField20  = 320,
        UserField21  = 0x141,
        UserField22  = 0x142,
        UserField23  = 0x143,
        UserField24  = 0x144,
        UserField25  = 0x145,
        UserField26  = 0x146,
        UserField27  = 0x147,
        UserField28  = 0x148,
        UserField29  = 0x149,
        UserField30  = 330,
        UserField31  = 0x14b,
        UserField32  = 0x14c,
        UserField33  = 0x14d,
        UserField34  = 0x14e,
        UserField35  = 0x14f,
        UserField36  = 0x150,
        UserField37  = 0x151,
        UserField38  = 0x152,
        UserField39  = 0x153,
        UserField40  = 0x154,
        UserField41  = 0x155,
        UserField42  = 0x156,
        UserField43  = 0x157,
        UserField44  = 0x158,
        UserField45  = 0x159,
        UserField46  = 0x15A,
        UserField47  = 0x15B,
        UserField48  = 0x15C,
        UserField49  = 0x15D,
        UserField50  = 350,
        /// <summary>
        /// Marketing flags run 0x191 to 0x197, that is 401 to 407.
        /// </summary>
        ThirdPartyMktgInd           = 0x191,
        MailsForMktgInd             = 0x192,
        EmailsForMktgInd            = 0x193,
        TelephonesForMktgInd        = 0x194,
        SMSForMktgInd               = 0x195,
        FaxForMktgInd               = 0x196,
        NoInternalMarketingViaAll   = 0x197
    }
}
