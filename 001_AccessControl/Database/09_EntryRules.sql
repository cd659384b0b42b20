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
