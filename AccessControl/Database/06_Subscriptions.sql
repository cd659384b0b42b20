-- Subscription types and members' subscriptions (with the documents tied to them): a member with a current
-- subscription is let in. MaximumUsage 0: no limit of uses; otherwise UsageRemaining counts down per entry.
CREATE TABLE IF NOT EXISTS SubscriptionTypes (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL,
    SecondLanguageDescription NVARCHAR(50) NULL,
    CalendarID NVARCHAR(15) NULL,
    CheckExpiryDateInd TINYINT(1) NOT NULL DEFAULT 1,
    MaximumUsage SMALLINT NOT NULL DEFAULT 0,
    Duration INT NOT NULL DEFAULT 1,
    DurationTypeInd INT NOT NULL DEFAULT 0,
    WebPurchaseInd TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS Subscriptions (
    SubscriptionRef INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MemberId INT NOT NULL,
    SubTypeId NVARCHAR(15) NOT NULL,
    SiteID NVARCHAR(15) NULL,
    CreationDate DATETIME NOT NULL, StartDate DATETIME NOT NULL, EndDate DATETIME NOT NULL,
    OrginalStartDate DATETIME NULL, EarliestEndDate DATETIME NULL, RenewalStopDate DATETIME NULL,
    Original_RenewalStopDate DATETIME NULL, Original_EndDate DATETIME NULL, Original_EarliestEndDate DATETIME NULL, NextDebitDate DATETIME NULL,
    UsageRemaining SMALLINT NULL,
    AutoRenewInd TINYINT(1) NOT NULL DEFAULT 0, PerpetualInd TINYINT(1) NOT NULL DEFAULT 0,
    LinkInd TINYINT(1) NOT NULL DEFAULT 0, LinkReference INT NULL,
    ApplyToLinksInd TINYINT(1) NOT NULL DEFAULT 0, ApplyToCorporateLinksInd TINYINT(1) NOT NULL DEFAULT 0, PrimaryPaysInd TINYINT(1) NOT NULL DEFAULT 0,
    DiscountConfiguredInd TINYINT(1) NOT NULL DEFAULT 0, DiscountPerpetualInd TINYINT(1) NOT NULL DEFAULT 0,
    DiscountReason NVARCHAR(100) NULL, DiscountEndDate DATETIME NULL,
    FixedPriceInd TINYINT(1) NOT NULL DEFAULT 0, FixedPriceUntil DATETIME NULL,
    Instalments SMALLINT NULL, InstalmentDueDay SMALLINT NULL,
    PaymentMethodId NVARCHAR(15) NULL, PaymentDescription NVARCHAR(50) NULL, PayMethodSecondLangDesc NVARCHAR(50) NULL,
    CollectionInterfaceInd INT NOT NULL DEFAULT 0,
    Reason NVARCHAR(100) NULL, Reference NVARCHAR(50) NULL,
    KEY (MemberId)
);
CREATE TABLE IF NOT EXISTS MemberDocuments (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MemberId INT NOT NULL, SubscriptionRef INT NULL,
    DocumentTypeId INT NOT NULL DEFAULT 0, FileName NVARCHAR(255) NULL, OriginalName NVARCHAR(255) NULL,
    Subject NVARCHAR(100) NULL, Description NVARCHAR(255) NULL, IsSensitive TINYINT(1) NOT NULL DEFAULT 0,
    UserID NVARCHAR(15) NULL, DateAdded DATETIME NOT NULL, DateValidTo DATETIME NULL
);

DELIMITER //

-- subscription columns as MeldaRen.Core's Subscriptions reader takes them (the type's settings joined in)
CREATE OR REPLACE PROCEDURE GCUSP_SubscriptionForMemberBySiteId(IN p_memberId INT, IN p_siteId NVARCHAR(15))
BEGIN
    SELECT s.*, t.Description, t.SecondLanguageDescription, t.CalendarID, t.CheckExpiryDateInd, t.MaximumUsage, t.Duration,
        t.DurationTypeInd, t.WebPurchaseInd
    FROM Subscriptions s JOIN SubscriptionTypes t ON t.ID = s.SubTypeId
    WHERE s.MemberId = p_memberId AND (p_siteId IS NULL OR s.SiteID IS NULL OR s.SiteID = p_siteId)
    ORDER BY s.StartDate, s.SubscriptionRef;
END //

CREATE OR REPLACE PROCEDURE GCUSP_SubscriptionForMember(IN p_memberId INT)
BEGIN
    CALL GCUSP_SubscriptionForMemberBySiteId(p_memberId, NULL);
END //

CREATE OR REPLACE PROCEDURE GCUSP_SubscriptionRetrieve(IN p_SubscriptionRef INT)
BEGIN
    SELECT s.*, t.Description, t.SecondLanguageDescription, t.CalendarID, t.CheckExpiryDateInd, t.MaximumUsage, t.Duration,
        t.DurationTypeInd, t.WebPurchaseInd
    FROM Subscriptions s JOIN SubscriptionTypes t ON t.ID = s.SubTypeId
    WHERE s.SubscriptionRef = p_SubscriptionRef;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetSubscriptionForSwipe(IN p_SubscriptionRef INT)
BEGIN
    SELECT s.SubscriptionRef, s.MemberId AS MemberID, s.SubTypeId AS SubTypeID, s.StartDate, s.EndDate,
        t.MaximumUsage, IFNULL(s.UsageRemaining, 0) AS UsageRemaining
    FROM Subscriptions s JOIN SubscriptionTypes t ON t.ID = s.SubTypeId
    WHERE s.SubscriptionRef = p_SubscriptionRef;
END //

-- sets the uses left on the member's subscription; one row changed is success
CREATE OR REPLACE PROCEDURE GCUSP_UpdateSubscriptionsUsageRemaining(IN p_SubTypeId NVARCHAR(15), IN p_SubscriptionRef INT,
    IN p_MemberId INT, IN p_UsageRemaining INT)
BEGIN
    UPDATE Subscriptions s SET s.UsageRemaining = p_UsageRemaining
    WHERE s.SubscriptionRef = p_SubscriptionRef AND s.MemberId = p_MemberId AND s.SubTypeId = p_SubTypeId;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberDocumentsBySubscription(IN p_SubRef INT)
BEGIN
    SELECT d.* FROM MemberDocuments d WHERE d.SubscriptionRef = p_SubRef ORDER BY d.DateAdded, d.ID;
END //

DELIMITER ;
