-- Sales invoices: the entry checks refuse or charge members with sales left unpaid (StatusInd 0 unpaid,
-- 1 part paid, 9 written off; TypeInd and AccountTypeInd as MeldaRen.Core's SaleInvoice constants).
CREATE TABLE IF NOT EXISTS SalesInvoices (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MemberId INT NOT NULL, ForMemberId INT NOT NULL DEFAULT 0,
    SiteId NVARCHAR(15) NOT NULL, RaisedSiteId NVARCHAR(15) NULL, PCID INT NOT NULL DEFAULT 0, UserId NVARCHAR(15) NULL,
    RaisedDate DATETIME NOT NULL, DueDate DATETIME NOT NULL, StatusDate DATETIME NOT NULL,
    InvoicePrintedDate DATETIME NOT NULL DEFAULT '1900-01-01',  -- not printed yet
    StatusInd TINYINT UNSIGNED NOT NULL DEFAULT 0, TypeInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    AccountTypeInd TINYINT UNSIGNED NOT NULL DEFAULT 0, LocationInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ProFormaInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Total DECIMAL(19,4) NOT NULL DEFAULT 0, AmountPaid DECIMAL(19,4) NOT NULL DEFAULT 0,
    AmountCredited DOUBLE NOT NULL DEFAULT 0, AmountDiscounted DOUBLE NOT NULL DEFAULT 0, AmountRefunded DOUBLE NOT NULL DEFAULT 0,
    CorporateDiscountAmount DOUBLE NOT NULL DEFAULT 0, SubscriptionDiscountAmount DOUBLE NOT NULL DEFAULT 0,
    CollatedInvoiceId INT NOT NULL DEFAULT 0, ExternalAudit INT NOT NULL DEFAULT 0, LoyaltyPoints INT NOT NULL DEFAULT 0,
    LinkId NVARCHAR(15) NULL, SaleLinkId INT NOT NULL DEFAULT 0, DishonourBookingId INT NULL,
    PaymentMethodId NVARCHAR(15) NULL, PaymentDescription NVARCHAR(50) NULL, Reference NVARCHAR(50) NULL,
    Information NVARCHAR(255) NULL, SaleModified TINYINT UNSIGNED NULL, CollectionInterfaceInd INT NOT NULL DEFAULT 0,
    IsInBasket TINYINT(1) NOT NULL DEFAULT 0,
    KEY (MemberId, StatusInd)
);

DELIMITER //

-- a member's invoices in one status (and account type, when given)
CREATE OR REPLACE PROCEDURE GCUSP_GetMemberInvoices(IN p_MemberID INT, IN p_StatusType TINYINT, IN p_AcountTypeInd INT)
BEGIN
    SELECT i.* FROM SalesInvoices i
    WHERE i.MemberId = p_MemberID AND i.StatusInd = p_StatusType AND (p_AcountTypeInd IS NULL OR i.AccountTypeInd = p_AcountTypeInd)
    ORDER BY i.DueDate, i.ID;
END //

-- the invoices of several members (ids joined with commas) in one status
CREATE OR REPLACE PROCEDURE GCUSP_GetMembersInvoices(IN p_MemberIds VARCHAR(4000), IN p_StatusType TINYINT)
BEGIN
    SELECT i.* FROM SalesInvoices i
    WHERE FIND_IN_SET(i.MemberId, REPLACE(p_MemberIds, ' ', '')) > 0 AND i.StatusInd = p_StatusType
    ORDER BY i.MemberId, i.DueDate, i.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberSalesInvoicesByLinkId(IN p_linkId NVARCHAR(15), IN p_MemberId INT, IN p_typeind TINYINT)
BEGIN
    SELECT i.* FROM SalesInvoices i
    WHERE i.LinkId = p_linkId AND i.MemberId = p_MemberId AND i.TypeInd = p_typeind
    ORDER BY i.ID;
END //

-- the unpaid (unpaid, part paid, written off) invoices of the member, of the members whose primary he is
-- and of those linked to him, due before today (staff facing) or by today; those in a basket only when
-- they count
CREATE OR REPLACE PROCEDURE GCUSP_GetUnpaidSalesForPrimaryOrLinks(IN p_MemberID INT, IN p_IsStaffFacing TINYINT(1), IN p_InfringeOnSalesInBasket TINYINT(1))
BEGIN
    SELECT i.* FROM SalesInvoices i JOIN Members m ON m.ID = i.MemberId
    WHERE (m.ID = p_MemberID OR m.LinkedTo = p_MemberID)
      AND i.StatusInd IN (0, 1, 9)
      AND i.DueDate < IF(p_IsStaffFacing, CURDATE(), CURDATE() + INTERVAL 1 DAY)
      AND (p_InfringeOnSalesInBasket OR NOT p_IsStaffFacing OR i.IsInBasket = 0)
    ORDER BY i.DueDate, i.ID;
END //

DELIMITER ;
