-- Products and their sales, activities and booking refs, users: what the booking ($T), product ($P) swipes and
-- the entry rules (permitted products and resource products of an entry point, unpaid invoices of a linked
-- member's primary) read. A product purchase is a ProductMembers row; its ProductReference is the $P swipe.
CREATE TABLE IF NOT EXISTS Products (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL,
    SecondLanguageDescription NVARCHAR(50) NULL
);
CREATE TABLE IF NOT EXISTS SalesInvoiceProducts (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SalesInvoiceID INT NOT NULL, ProductCounter INT NOT NULL DEFAULT 1, ProductID NVARCHAR(15) NOT NULL,
    PriceLevelID NVARCHAR(15) NULL, TimeBandID NVARCHAR(15) NULL, TaxCodeID NVARCHAR(15) NULL,
    TaxRate DECIMAL(18,2) NOT NULL DEFAULT 0, Quantity DECIMAL(18,2) NOT NULL DEFAULT 1, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    AmountDiscounted DECIMAL(18,2) NOT NULL DEFAULT 0, CorporateDiscountAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    SubscriptionDiscountAmount DECIMAL(18,2) NOT NULL DEFAULT 0, CreditNoteID INT NOT NULL DEFAULT 0, RefundID INT NOT NULL DEFAULT 0,
    KEY (SalesInvoiceID)
);
CREATE TABLE IF NOT EXISTS ProductMembers (
    ProductReference INT NOT NULL PRIMARY KEY,
    SalesInvoiceId INT NOT NULL, ProductId NVARCHAR(15) NOT NULL,
    SaleRaisedDate DATETIME NOT NULL, SiteId NVARCHAR(15) NULL,
    PriceLevelId NVARCHAR(15) NULL, TimeBandId NVARCHAR(15) NULL, UsedInd TINYINT(1) NOT NULL DEFAULT 0,
    KEY (SalesInvoiceId)
);
-- ProductID: the activity's resource product (an entry point's Permitted_Resource_Product restriction names it);
-- SwipeCheckPeriod: hours after a booking's start from which its unpaid sale counts
CREATE TABLE IF NOT EXISTS Activities (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL,
    SecondLanguageDescription NVARCHAR(50) NULL,
    ProductID NVARCHAR(15) NULL,
    SwipeCheckPeriod INT NOT NULL DEFAULT 0
);
ALTER TABLE Bookings ADD COLUMN IF NOT EXISTS ActivityID NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS BookingRefBarcode NVARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS NonMemberFirstNames NVARCHAR(25) NULL,
    ADD COLUMN IF NOT EXISTS NonMemberLastName NVARCHAR(25) NULL,
    ADD COLUMN IF NOT EXISTS SalesInvoiceID INT NULL,
    ADD COLUMN IF NOT EXISTS Comments NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS BookingDisplayName NVARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS MaxBookees SMALLINT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS MinBookees SMALLINT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS MergedSlotCount SMALLINT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS PCID INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS UserID NVARCHAR(15) NULL;
CREATE TABLE IF NOT EXISTS UserGroups (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS Users (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL, Email NVARCHAR(100) NULL, CardId NVARCHAR(255) NULL, JobTitle NVARCHAR(50) NULL,
    UserGroupId NVARCHAR(15) NULL, SiteGroupID NVARCHAR(15) NULL,
    PasswordResetInd TINYINT(1) NOT NULL DEFAULT 0, UserLockedInd TINYINT(1) NOT NULL DEFAULT 0,
    ScreenOrientation SMALLINT NOT NULL DEFAULT 0, ChangePasswordPeriod INT NOT NULL DEFAULT 0, PreferredLanguage INT NOT NULL DEFAULT 0
);

DELIMITER //

-- the bookings of a booking ref ($T swipe), and of a booking barcode
CREATE OR REPLACE PROCEDURE GCUSP_GetDetailsOfBookingRef(IN p_BookingRef INT)
BEGIN
    SELECT b.ID AS BookingID, b.ActivityID, b.MemberID, b.StartDate AS StartDateTime, b.EndDate AS EndDateTime,
        b.NonMemberFirstNames, b.NonMemberLastName
    FROM Bookings b WHERE b.BookingRef = p_BookingRef ORDER BY b.StartDate;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetBookingDetailsByBarcode(IN p_BookingRefBarcode NVARCHAR(50))
BEGIN
    SELECT b.ID AS BookingID, b.ActivityID, b.MemberID, b.StartDate AS StartDateTime, b.EndDate AS EndDateTime,
        b.NonMemberFirstNames, b.NonMemberLastName
    FROM Bookings b WHERE b.BookingRefBarcode = p_BookingRefBarcode ORDER BY b.StartDate;
END //

-- the booking a sales invoice pays for
CREATE OR REPLACE PROCEDURE GCUSP_GetBookingSalesInvoiceId(IN p_iSalesInvoiceID INT)
BEGIN
    SELECT b.ID, b.ActivityID, b.Comments, b.StartDate AS StartDateTime, b.EndDate AS EndDateTime, b.MaxBookees, b.MinBookees,
        b.MergedSlotCount, b.PCID, b.UserID, b.BookingDisplayName, a.Description, IFNULL(a.SwipeCheckPeriod, 0) AS SwipeCheckPeriod
    FROM Bookings b LEFT JOIN Activities a ON a.ID = b.ActivityID
    WHERE b.SalesInvoiceID = p_iSalesInvoiceID ORDER BY b.StartDate;
END //

-- a product purchase by its reference ($P swipe): who bought which product when
CREATE OR REPLACE PROCEDURE GCUSP_GetProductSwipe(IN p_ProductReference DOUBLE)
BEGIN
    SELECT i.MemberId AS MemberID, pm.ProductId, pm.SaleRaisedDate AS RaisedDate, pm.SalesInvoiceId
    FROM ProductMembers pm JOIN SalesInvoices i ON i.ID = pm.SalesInvoiceId
    WHERE pm.ProductReference = p_ProductReference;
END //

-- a purchase on the given day of a product the entry point permits (Permitted_Product restriction, type 4):
-- by a member, or the purchase of a reference
CREATE OR REPLACE PROCEDURE GCUSP_GetProductSalesForMember(IN p_MemberId INT, IN p_EntryPointId NVARCHAR(15), IN p_DateTime DATETIME)
BEGIN
    SELECT pm.ProductReference, pm.ProductId
    FROM ProductMembers pm JOIN SalesInvoices i ON i.ID = pm.SalesInvoiceId
    JOIN EntryPointRestrictions r ON r.EntryPointID = p_EntryPointId AND r.RestrictionType = 4 AND r.RestrictionID = pm.ProductId
    WHERE i.MemberId = p_MemberId AND DATE(pm.SaleRaisedDate) = DATE(p_DateTime);
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetProductSalesForNonMember(IN p_ProductReference DOUBLE, IN p_EntryPointId NVARCHAR(15), IN p_DateTime DATETIME)
BEGIN
    SELECT pm.ProductReference, pm.ProductId
    FROM ProductMembers pm
    JOIN EntryPointRestrictions r ON r.EntryPointID = p_EntryPointId AND r.RestrictionType = 4 AND r.RestrictionID = pm.ProductId
    WHERE pm.ProductReference = p_ProductReference AND DATE(pm.SaleRaisedDate) = DATE(p_DateTime);
END //

-- a booking at the entry point's site, from EntryGracePeriod minutes before its start to ExitGracePeriod minutes
-- after its end, of an activity whose resource product the entry point permits (Permitted_Resource_Product, type 1):
-- of a member, or of a booking ref
CREATE OR REPLACE PROCEDURE GCUSP_CheckActivityRestriction(IN p_MemberId INT, IN p_EntryPointId NVARCHAR(15),
    IN p_EntryGracePeriod INT, IN p_ExitGracePeriod INT, IN p_Time DATETIME)
BEGIN
    SELECT b.ID, b.ActivityID
    FROM Bookings b JOIN Activities a ON a.ID = b.ActivityID JOIN EntryPoints e ON e.ID = p_EntryPointId AND e.SiteID = b.SiteID
    JOIN EntryPointRestrictions r ON r.EntryPointID = e.ID AND r.RestrictionType = 1 AND r.RestrictionID = a.ProductID
    WHERE b.MemberID = p_MemberId
      AND p_Time >= b.StartDate - INTERVAL IFNULL(p_EntryGracePeriod, 0) MINUTE
      AND p_Time < b.EndDate + INTERVAL IFNULL(p_ExitGracePeriod, 0) MINUTE;
END //

CREATE OR REPLACE PROCEDURE GCUSP_CheckActivityRestrictionByBookingRef(IN p_BookingRef INT, IN p_EntryPointId NVARCHAR(15),
    IN p_EntryGracePeriod INT, IN p_ExitGracePeriod INT, IN p_Time DATETIME)
BEGIN
    SELECT b.ID, b.ActivityID
    FROM Bookings b JOIN Activities a ON a.ID = b.ActivityID JOIN EntryPoints e ON e.ID = p_EntryPointId AND e.SiteID = b.SiteID
    JOIN EntryPointRestrictions r ON r.EntryPointID = e.ID AND r.RestrictionType = 1 AND r.RestrictionID = a.ProductID
    WHERE b.BookingRef = p_BookingRef
      AND p_Time >= b.StartDate - INTERVAL IFNULL(p_EntryGracePeriod, 0) MINUTE
      AND p_Time < b.EndDate + INTERVAL IFNULL(p_ExitGracePeriod, 0) MINUTE;
END //

-- the unpaid (unpaid, part paid, written off) invoices of a linked member's primary (ForMemberId) due before
-- DueDate, with how the subscription an invoice is for (TypeInd 1, LinkId its ref) treats the links
CREATE OR REPLACE PROCEDURE GCUSP_GetUnpaidSalesInvoicesForLinked(IN p_DueDate DATETIME, IN p_MemberID INT, IN p_ForMemberId INT)
BEGIN
    SELECT i.*, IFNULL(s.PrimaryPaysInd, 0) AS PrimaryPays, IFNULL(s.ApplyToLinksInd, 0) AS ApplyToLinks,
        IFNULL(s.ApplyToCorporateLinksInd, 0) AS ApplyToCorporateLinks
    FROM SalesInvoices i LEFT JOIN Subscriptions s ON i.TypeInd = 1 AND s.SubscriptionRef = i.LinkId
    WHERE i.MemberId = p_ForMemberId AND i.StatusInd IN (0, 1, 9) AND i.DueDate < p_DueDate
    ORDER BY i.DueDate, i.ID;
END //

-- the products of a sale, joined with commas, in both languages
CREATE OR REPLACE PROCEDURE GCUSP_GetSaleDescriptionWithSecondLanguage(IN p_SaleInvoiceID INT)
BEGIN
    SELECT GROUP_CONCAT(p.Description ORDER BY l.ProductCounter SEPARATOR ', ') AS SaleDescription,
        GROUP_CONCAT(IFNULL(p.SecondLanguageDescription, p.Description) ORDER BY l.ProductCounter SEPARATOR ', ') AS SaleSecondLanguageDescription
    FROM SalesInvoiceProducts l JOIN Products p ON p.ID = l.ProductID
    WHERE l.SalesInvoiceID = p_SaleInvoiceID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetUserInfo(IN p_UserID NVARCHAR(15))
BEGIN
    SELECT u.ID, u.Name, u.Email, u.CardId, u.JobTitle, u.UserGroupId, g.Description AS UserGroupDesc, u.SiteGroupID,
        u.PasswordResetInd, u.UserLockedInd, u.ScreenOrientation, u.ChangePasswordPeriod, u.PreferredLanguage
    FROM Users u LEFT JOIN UserGroups g ON g.ID = u.UserGroupId
    WHERE u.ID = p_UserID;
END //

DELIMITER ;
