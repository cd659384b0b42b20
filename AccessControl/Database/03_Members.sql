-- Members, their cards and the external access list, with the procedures of the swipe path (ValidateController).
-- The readers convert dates and numbers without a null check: such columns are NOT NULL here and in the other scripts.
CREATE TABLE IF NOT EXISTS Members (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CardId NVARCHAR(255) NULL,
    SiteId NVARCHAR(15) NOT NULL,
    TitleId NVARCHAR(15) NULL, Title NVARCHAR(25) NULL, Salutation NVARCHAR(50) NULL,
    FirstNames NVARCHAR(25) NOT NULL, LastName NVARCHAR(25) NOT NULL,
    Gender TINYINT UNSIGNED NOT NULL DEFAULT 0,
    BirthDate DATETIME NOT NULL, JoinDate DATETIME NOT NULL, AddedDate DATETIME NOT NULL,
    StatusId NVARCHAR(15) NULL, StatusDate DATETIME NOT NULL,
    PriceLevelId NVARCHAR(15) NULL, InfringementPriceLevelID NVARCHAR(15) NULL,
    LinkedTo INT NOT NULL DEFAULT 0, PrimaryMemberInd INT NOT NULL DEFAULT 1,
    CorporateID INT NOT NULL DEFAULT 0, CorporateContactInd INT NOT NULL DEFAULT 0, CorporatePrimaryContactInd INT NOT NULL DEFAULT 0,
    IgnoreCorporateSubsInd INT NOT NULL DEFAULT 0, IgnorePrimarySubsInd INT NOT NULL DEFAULT 0,
    CardRequiredInd TINYINT(1) NOT NULL DEFAULT 0, SmartCardUpdateInd INT NOT NULL DEFAULT 0, PictureTakenInd INT NOT NULL DEFAULT 0,
    LoyaltyPoints INT NOT NULL DEFAULT 0, UserId NVARCHAR(15) NULL,
    HomeProperty NVARCHAR(50) NULL, HomeStreet NVARCHAR(50) NULL, HomeLocality NVARCHAR(50) NULL, HomeTown NVARCHAR(50) NULL,
    HomeRegion NVARCHAR(50) NULL, HomeCountry NVARCHAR(50) NULL, HomePostcode NVARCHAR(15) NULL,
    HomeTelephone NVARCHAR(25) NULL, HomeTelephoneTAPI NVARCHAR(25) NULL, Homefax NVARCHAR(25) NULL, HomeEmail NVARCHAR(100) NULL,
    MobileTelephone NVARCHAR(25) NULL, MobileTelephoneTAPI NVARCHAR(25) NULL,
    WorkCompany NVARCHAR(50) NULL, WorkDepartment NVARCHAR(50) NULL, WorkJobTitle NVARCHAR(50) NULL,
    WorkProperty NVARCHAR(50) NULL, WorkStreet NVARCHAR(50) NULL, WorkLocality NVARCHAR(50) NULL, WorkTown NVARCHAR(50) NULL,
    WorkRegion NVARCHAR(50) NULL, WorkCountry NVARCHAR(50) NULL, WorkPostCode NVARCHAR(15) NULL,
    WorkTelephone NVARCHAR(25) NULL, WorkTelephoneExtension NVARCHAR(10) NULL, WorkTelephoneTAPI NVARCHAR(25) NULL,
    WorkFax NVARCHAR(25) NULL, WorkEmail NVARCHAR(100) NULL,
    InheritHomeAddress NVARCHAR(1) NULL, InheritWorkAddress NVARCHAR(1) NULL, InheritCCWorkAddress NVARCHAR(1) NULL,
    PrimaryAddressInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    OnlineConsentDate DATETIME NULL, OnlineConsentGuardianName NVARCHAR(50) NULL,
    PrivacyPolicySignedDate DATETIME NULL, PrivacyPolicySignedInd INT NULL,
    LoginId NVARCHAR(100) NULL, Password NVARCHAR(100) NULL, Pin INT NOT NULL DEFAULT 0,
    WebLoginAttempts INT NOT NULL DEFAULT 0, kioskloginAttempts INT NOT NULL DEFAULT 0,
    PreferredLockerID NVARCHAR(15) NULL,
    DeletedInd TINYINT(1) NOT NULL DEFAULT 0,
    KEY (CardId)
);

-- swipes another system lets in: a card (or a member) at an entry point (NULL: any) within a time span
CREATE TABLE IF NOT EXISTS ExternalAccess (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CardID NVARCHAR(255) NULL,
    MemberID INT NOT NULL,
    EntryPointID NVARCHAR(15) NULL,
    ValidFrom DATETIME NOT NULL,
    ValidTo DATETIME NOT NULL
);

DELIMITER //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberByCardId(IN p_CardID NVARCHAR(255))
BEGIN
    SELECT m.ID FROM Members m WHERE m.CardId = p_CardID AND m.DeletedInd = 0 ORDER BY m.ID LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberDetails(IN p_ID INT)
BEGIN
    SELECT m.*, s.Description AS SiteDescription
    FROM Members m LEFT JOIN Sites s ON s.ID = m.SiteId
    WHERE m.ID = p_ID AND m.DeletedInd = 0;
END //

-- the member another system lets in with this card at this entry point now; no row when none
CREATE OR REPLACE PROCEDURE ACUSP_ExternalDataCheck(IN p_CardID NVARCHAR(255), IN p_EntryPointID NVARCHAR(15), IN p_SwipeDateTime DATETIME)
BEGIN
    SELECT x.MemberID FROM ExternalAccess x
    WHERE x.CardID = p_CardID AND (x.EntryPointID IS NULL OR x.EntryPointID = p_EntryPointID)
      AND p_SwipeDateTime BETWEEN x.ValidFrom AND x.ValidTo
    ORDER BY x.ID LIMIT 1;
END //

-- Valid: how many external passes the member holds for this entry point now
CREATE OR REPLACE PROCEDURE ACUSP_ExternalDataCheckByMember(IN p_MemberID INT, IN p_EntryPointID NVARCHAR(15), IN p_SwipeDateTime DATETIME)
BEGIN
    SELECT COUNT(*) AS Valid FROM ExternalAccess x
    WHERE x.MemberID = p_MemberID AND (x.EntryPointID IS NULL OR x.EntryPointID = p_EntryPointID)
      AND p_SwipeDateTime BETWEEN x.ValidFrom AND x.ValidTo;
END //

DELIMITER ;
