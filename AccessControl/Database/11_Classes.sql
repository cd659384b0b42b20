-- The class screens: the class attendance widget (ClassesController: resource products, the current classes of a
-- resource product with their booked members, attendance) and the class display (CerberusController: the class of
-- today on a resource, through MeldaRen.Core's class book-and-pay). A class is a booking (Bookings, MemberID 0) of an
-- activity whose resource product (Activities.ProductID, a product with ResourceInd 1) is the hall; its members are
-- BookingMembers. Products, activities and bookings are in 09_EntryRules.sql and 08_Attendance.sql.
-- a product's price is one for every price level and time, as in 13_Questions.sql
ALTER TABLE Products ADD COLUMN IF NOT EXISTS Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS TaxCodeID NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS TaxRate DECIMAL(18,2) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS TypeInd INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ResourceInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SiteGroupId NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS DepartmentId NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS CostCentreID NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS CalendarId NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS Reference NVARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS Barcode NVARCHAR(50) NULL, ADD COLUMN IF NOT EXISTS RestrictGender TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AuxReceiptInd TINYINT(1) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ReceiptInd TINYINT(1) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DuplicateReceiptInd TINYINT(1) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ReceiptInfo NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DensitySlotSize INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DensityUsedColour INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS MicrosMapping INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SimultaneousUseInd INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS `Usage` INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS StockItemInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Ticket NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS VIPCode NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS HandlerUserId NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS Wristband NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS KioskComments NVARCHAR(255) NULL, ADD COLUMN IF NOT EXISTS WebComments NVARCHAR(255) NULL;
-- Type 1: a reservation; BookAllSlotsInd 0 a class, 1 a course
ALTER TABLE Activities ADD COLUMN IF NOT EXISTS ActivityGroupId NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS SiteID NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS CalendarID NVARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS Type INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BookAllSlotsInd INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS Duration INT NOT NULL DEFAULT 60,
    ADD COLUMN IF NOT EXISTS StartTimeFrequency INT NOT NULL DEFAULT 60,
    ADD COLUMN IF NOT EXISTS MinBookees INT NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS MaxBookees INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS FreeSearchPeriod INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS HostID INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PartyInd TINYINT(1) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS WaitingListInd INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ChargeProductsOnceInd INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ProduceOneInvoiceInd INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PaymentTypeInd INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS AllowWebInfo INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS WebComments NVARCHAR(255) NULL, ADD COLUMN IF NOT EXISTS BackColor INT NULL;
CREATE TABLE IF NOT EXISTS ActivityGroups (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);
-- the products charged for an activity besides its resource product
CREATE TABLE IF NOT EXISTS ActivityPricedProducts (
    ActivityID NVARCHAR(15) NOT NULL, ProductID NVARCHAR(15) NOT NULL, Quantity INT NOT NULL DEFAULT 1,
    PRIMARY KEY (ActivityID, ProductID)
);
-- the subscription types a product is for (none: for everyone)
CREATE TABLE IF NOT EXISTS ProductSubscriptionRestrictions (
    ProductID NVARCHAR(15) NOT NULL, SubscriptionTypeID NVARCHAR(15) NOT NULL,
    PRIMARY KEY (ProductID, SubscriptionTypeID)
);
-- the members booked on a class booking, their attendance and the status of their booking's sale
CREATE TABLE IF NOT EXISTS BookingMembers (
    BookingID INT NOT NULL, MemberID INT NOT NULL, BookingRef INT NOT NULL DEFAULT 0,
    AttendedInd TINYINT UNSIGNED NOT NULL DEFAULT 0, SaleStatusInd INT NOT NULL DEFAULT 0,
    PRIMARY KEY (BookingID, MemberID), KEY (MemberID)
);

DELIMITER //

-- the resource products of a site group
CREATE OR REPLACE PROCEDURE ACUSP_GetResourceProducts(IN p_SiteGroup NVARCHAR(15))
BEGIN
    SELECT p.ID AS Id, p.Description FROM Products p WHERE p.ResourceInd > 0 AND p.SiteGroupId = p_SiteGroup ORDER BY p.Description;
END //

-- the bookings on the resource product that start within StartMinutes from now and end at most EndMinutes ago
CREATE OR REPLACE PROCEDURE ACUSP_GetCurrentClasses(IN p_ProductRecipeId NVARCHAR(15), IN p_StartMinutes INT, IN p_EndMinutes INT)
BEGIN
    SELECT b.ID, b.ActivityID, a.Description AS ActivityDescription, r.Description AS ResourceDescription,
        (SELECT COUNT(*) FROM BookingMembers m WHERE m.BookingID = b.ID AND m.AttendedInd = 1) AS Attended,
        b.MaxBookees, b.StartDate AS StartDateTime, b.EndDate AS EndDateTime, a.BookAllSlotsInd
    FROM Bookings b JOIN Activities a ON a.ID = b.ActivityID JOIN Products r ON r.ID = a.ProductID
    WHERE a.ProductID = p_ProductRecipeId
      AND b.StartDate <= NOW() + INTERVAL p_StartMinutes MINUTE AND b.EndDate >= NOW() - INTERVAL p_EndMinutes MINUTE
    ORDER BY b.StartDate, b.ID;
END //

CREATE OR REPLACE PROCEDURE ACUSP_GetAttendedMembers(IN p_BookingID INT)
BEGIN
    SELECT m.MemberID, p.FirstNames, p.LastName, m.AttendedInd, p.Gender, m.BookingRef, m.SaleStatusInd
    FROM BookingMembers m JOIN Members p ON p.ID = m.MemberID
    WHERE m.BookingID = p_BookingID ORDER BY p.LastName, p.FirstNames;
END //

-- marks the member's bookings (ids joined with commas) attended or not: a booking of the member's own, or a booking
-- the member is booked on (a class)
CREATE OR REPLACE PROCEDURE GCUSP_UpdateBookingMemberAttendance(IN p_MemberId INT, IN p_BookingIds NVARCHAR(4000), IN p_AttendedInd TINYINT)
BEGIN
    UPDATE Bookings b SET b.AttendedInd = p_AttendedInd
    WHERE b.MemberID = p_MemberId AND FIND_IN_SET(b.ID, REPLACE(p_BookingIds, ' ', '')) > 0;
    UPDATE BookingMembers m SET m.AttendedInd = p_AttendedInd
    WHERE m.MemberID = p_MemberId AND FIND_IN_SET(m.BookingID, REPLACE(p_BookingIds, ' ', '')) > 0;
END //

-- the class slots from DateTime for ActivityTimeSpanDays days (or to EndDateTime): of a resource product (the
-- booking sheet), a site, an activity, an activity group, a description, when given; with their bookees and
-- whether the member is one of them
CREATE OR REPLACE PROCEDURE GCUSP_GetClassBookAndPayQuick(IN p_MemberID INT, IN p_SiteID NVARCHAR(15),
    IN p_ActivityTypeGroupId NVARCHAR(15), IN p_ResourceProductGroupId NVARCHAR(15), IN p_ActivityDescription NVARCHAR(50),
    IN p_DateTime DATETIME, IN p_PriceLevelId NVARCHAR(15), IN p_DisregardActivityRestrictions TINYINT(1),
    IN p_ActivityTimeSpanDays INT, IN p_EndDateTime DATETIME, IN p_ActivityId NVARCHAR(15), IN p_ReturnPartyBookings TINYINT(1))
BEGIN
    SELECT b.ID, b.ActivityID, a.Description, b.StartDate AS StartDateTime, b.EndDate AS EndDateTime,
        TIMESTAMPDIFF(MINUTE, b.StartDate, b.EndDate) AS Duration, b.MaxBookees,
        (SELECT COUNT(*) FROM BookingMembers m WHERE m.BookingID = b.ID) AS Bookees,
        EXISTS (SELECT 1 FROM BookingMembers m WHERE m.BookingID = b.ID AND m.MemberID = p_MemberID) AS IsMyBooking,
        a.WaitingListInd, 0 AS WaitingListCount, 0 AS IsMemberOnWaitingList, a.BackColor,
        a.ProductID AS Locations, r.Description AS LocationsDescription
    FROM Bookings b JOIN Activities a ON a.ID = b.ActivityID JOIN Products r ON r.ID = a.ProductID
    WHERE b.StartDate >= IFNULL(p_DateTime, NOW())
      AND b.StartDate < IFNULL(p_EndDateTime, IFNULL(p_DateTime, NOW()) + INTERVAL IFNULL(p_ActivityTimeSpanDays, 1) DAY)
      AND (p_ResourceProductGroupId IS NULL OR a.ProductID = p_ResourceProductGroupId)
      AND (p_SiteID IS NULL OR b.SiteID = p_SiteID) AND (p_ActivityId IS NULL OR a.ID = p_ActivityId)
      AND (p_ActivityTypeGroupId IS NULL OR a.ActivityGroupId = p_ActivityTypeGroupId)
      AND (p_ActivityDescription IS NULL OR a.Description LIKE CONCAT('%', p_ActivityDescription, '%'))
    ORDER BY b.StartDate, b.ID;
END //

-- an activity's resource products (on the day of the week, 1 Sunday .. 7 Saturday: every day here)
CREATE OR REPLACE PROCEDURE GCUSP_ResourceGroupConfigurationFromActivity(IN p_ActivityID NVARCHAR(15), IN p_DayOfWeek INT)
BEGIN
    SELECT a.ProductID AS ID, '' AS ResourceGroupID FROM Activities a WHERE a.ID = p_ActivityID AND a.ProductID IS NOT NULL;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetActivityPricedProducts(IN p_ActivityID NVARCHAR(15))
BEGIN
    SELECT p.ProductID, p.Quantity FROM ActivityPricedProducts p WHERE p.ActivityID = p_ActivityID ORDER BY p.ProductID;
END //

-- what booking the activity takes: its resource product and its priced products
CREATE OR REPLACE PROCEDURE GCUSP_GetBookingProducts(IN p_ActivityId NVARCHAR(15), IN p_StartDateTime DATETIME)
BEGIN
    SELECT a.ProductID, 1 AS Quantity FROM Activities a WHERE a.ID = p_ActivityId AND a.ProductID IS NOT NULL
    UNION ALL
    SELECT p.ProductID, p.Quantity FROM ActivityPricedProducts p WHERE p.ActivityID = p_ActivityId;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetActivityInfo(IN p_ActivityID NVARCHAR(15))
BEGIN
    SELECT a.ID AS ActivityID, a.Description, a.SecondLanguageDescription, a.ActivityGroupId, a.SiteID, s.Description AS SiteDesc,
        a.CalendarID, a.StartTimeFrequency, a.Duration, a.MinBookees, a.MaxBookees, a.Type, a.FreeSearchPeriod, a.HostID,
        a.PartyInd, a.BookAllSlotsInd, a.ChargeProductsOnceInd, a.ProduceOneInvoiceInd, a.PaymentTypeInd
    FROM Activities a LEFT JOIN Sites s ON s.ID = a.SiteID WHERE a.ID = p_ActivityID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_ConnectGetActivityInfo(IN p_ActivityID NVARCHAR(15))
BEGIN
    SELECT a.ID AS ActivityID, a.Description AS ActivityDesc, a.SiteID, s.Description AS SiteDesc, a.Type, a.Duration,
        a.WebComments, a.PartyInd, a.ProduceOneInvoiceInd, a.StartTimeFrequency, a.WaitingListInd, a.AllowWebInfo,
        a.ActivityGroupId, g.Description AS ActivityGroupDesc, a.CalendarID, a.ChargeProductsOnceInd
    FROM Activities a LEFT JOIN Sites s ON s.ID = a.SiteID LEFT JOIN ActivityGroups g ON g.ID = a.ActivityGroupId
    WHERE a.ID = p_ActivityID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetBasicProductDetails(IN p_ProductID NVARCHAR(15))
BEGIN
    SELECT p.* FROM Products p WHERE p.ID = p_ProductID;
END //

-- the product's gender restriction, with a row per subscription type it is for
CREATE OR REPLACE PROCEDURE GCUSP_GetProductRestrictions(IN p_ProductID NVARCHAR(15))
BEGIN
    SELECT p.ID AS ProductID, p.RestrictGender, r.SubscriptionTypeID
    FROM Products p LEFT JOIN ProductSubscriptionRestrictions r ON r.ProductID = p.ID WHERE p.ID = p_ProductID;
END //

-- the products (ids joined with commas) at the price level given: purchase allowed, no time band
CREATE OR REPLACE PROCEDURE GCUSP_GetMultipleProductsDetailsByPriceLevel(IN p_ProductIDs NVARCHAR(3999),
    IN p_MemberPriceLevelID NVARCHAR(50), IN p_SelectedDateTime DATETIME, IN p_EndDateTime DATETIME, IN p_MemberId INT,
    IN p_IsInfringed TINYINT(1), IN p_SiteID NVARCHAR(15), IN p_AddOnPriceLevelIds NVARCHAR(3999))
BEGIN
    SELECT p.ID, p.Description, p.SecondLanguageDescription, p.DepartmentID, p.CostCentreID, p.Reference, p.ResourceInd,
        p_MemberPriceLevelID AS PricelevelID, p.Price, p.TaxCodeID, p.TaxRate AS Rate, NULL AS TimeBandID, 0 AS RestrictEntryInd,
        1 AS PurchaseAllowedInd, 0 AS VariablePriceInd
    FROM Products p WHERE FIND_IN_SET(p.ID, REPLACE(p_ProductIDs, ' ', '')) > 0;
END //

DELIMITER ;
