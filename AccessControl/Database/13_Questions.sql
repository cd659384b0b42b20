-- A turnstile question's buttons and what pressing one does (POST /ButtonPressed): the button's actions sell
-- products to the member and record attendance at entry points. A question may be for the members with a current
-- subscription of one type only (SubTypeID; NULL: every member).
CREATE TABLE IF NOT EXISTS AccessQuestionButtonActions (
    zIdentity INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ButtonID INT NOT NULL,
    ProductID NVARCHAR(15) NULL,
    EntryPointID NVARCHAR(15) NULL,
    KEY (ButtonID)
);
ALTER TABLE AccessQuestions ADD COLUMN IF NOT EXISTS SubTypeID NVARCHAR(15) NULL;
-- a product's price (one for every price level and time), tax and ticket (a ticketed product's sale is a
-- purchase with its own reference)
ALTER TABLE Products ADD COLUMN IF NOT EXISTS Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS TaxCodeID NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS TaxRate DECIMAL(18,2) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Ticket NVARCHAR(15) NULL;

DELIMITER //

-- the active question for the member's swipe at the entry point (or at every entry point), when it is for every
-- member or for a subscription type the member holds now
CREATE OR REPLACE PROCEDURE ACUSP_GetQuestionForSwipe(IN p_MemberID INT, IN p_EntryPoint NVARCHAR(15))
BEGIN
    SELECT q.zIdentity, q.QuestionText, q.Timeout FROM AccessQuestions q
    WHERE q.ActiveInd = 1 AND (q.EntryPointID IS NULL OR q.EntryPointID = p_EntryPoint)
      AND (q.SubTypeID IS NULL OR EXISTS (SELECT 1 FROM Subscriptions s WHERE s.MemberId = p_MemberID
          AND s.SubTypeId = q.SubTypeID AND NOW() BETWEEN s.StartDate AND s.EndDate))
    ORDER BY q.EntryPointID IS NULL, q.zIdentity LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE ACUSP_GetButtonAction(IN p_ButtonID INT)
BEGIN
    SELECT a.zIdentity, a.ButtonID, a.ProductID, a.EntryPointID FROM AccessQuestionButtonActions a
    WHERE a.ButtonID = p_ButtonID ORDER BY a.zIdentity;
END //

-- the products (ids joined with commas) at the member's price level: purchase allowed, no gender, time band or
-- subscription restriction
CREATE OR REPLACE PROCEDURE GCUSP_GetMultipleProductsPriceDetail(IN p_ProductIds NVARCHAR(4000), IN p_SiteId NVARCHAR(15),
    IN p_MemberID INT, IN p_PriceLevelID NVARCHAR(15))
BEGIN
    SELECT p.ID AS ProductId, p.Description AS productDescription, p_PriceLevelID AS PriceLevelID, p.Price, p.TaxCodeID,
        p.TaxRate, NULL AS TimeBandID, 0 AS Restrictentryind, 1 AS PurchaseAllowedInd, 2 AS RestrictGender,
        IFNULL((SELECT m.Gender FROM Members m WHERE m.ID = p_MemberID), 0) AS GenderOfMember, 0 AS HasSubTypeRestrictions,
        0 AS VariablePriceInd
    FROM Products p WHERE FIND_IN_SET(p.ID, REPLACE(p_ProductIds, ' ', '')) > 0;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetProductTicket(IN p_ProductId NVARCHAR(15))
BEGIN
    SELECT p.Ticket FROM Products p WHERE p.ID = p_ProductId;
END //

-- the next number of a series (NextSalesInvoiceID ...) of the site, else of every site (''); UpdateInd counts it on
CREATE OR REPLACE PROCEDURE GCUSP_GetNextItemValue(IN p_NextItemID NVARCHAR(25), IN p_SiteID NVARCHAR(15), IN p_UpdateInd TINYINT(1))
BEGIN
    DECLARE v_SiteID NVARCHAR(15);
    SELECT c.SiteID INTO v_SiteID FROM SystemConfiguration c WHERE c.ID = p_NextItemID AND c.SiteID IN (p_SiteID, '')
    ORDER BY c.SiteID = '' LIMIT 1;
    SELECT c.ID, c.SiteID, c.Val FROM SystemConfiguration c WHERE c.ID = p_NextItemID AND c.SiteID = v_SiteID;
    IF p_UpdateInd THEN
        UPDATE SystemConfiguration c SET c.Val = c.Val + 1 WHERE c.ID = p_NextItemID AND c.SiteID = v_SiteID;
    END IF;
END //

CREATE OR REPLACE PROCEDURE GCUSP_InsertSalesInvoice(IN p_ID INT, IN p_MemberID INT, IN p_ForMemberID INT, IN p_PaymentMethodID NVARCHAR(15),
    IN p_Total DECIMAL(19,4), IN p_Reference NVARCHAR(50), IN p_TypeInd TINYINT, IN p_LinkID NVARCHAR(15), IN p_UserID NVARCHAR(15),
    IN p_PCID INT, IN p_SiteID NVARCHAR(15), IN p_StatusInd TINYINT, IN p_StatusDate DATETIME, IN p_DueDate DATETIME,
    IN p_InvoicePrintedDate DATETIME, IN p_RaisedDate DATETIME, IN p_RaisedSiteID NVARCHAR(15), IN p_SaleLinkID INT,
    IN p_LocationInd TINYINT, IN p_AccountTypeInd TINYINT, IN p_ProFormaInd TINYINT, IN p_AddToBasket TINYINT(1))
BEGIN
    INSERT INTO SalesInvoices (ID, MemberId, ForMemberId, PaymentMethodId, Total, Reference, TypeInd, LinkId, UserId, PCID, SiteId,
        StatusInd, StatusDate, DueDate, InvoicePrintedDate, RaisedDate, RaisedSiteId, SaleLinkId, LocationInd, AccountTypeInd,
        ProFormaInd, IsInBasket)
    VALUES (p_ID, p_MemberID, p_ForMemberID, p_PaymentMethodID, p_Total, p_Reference, p_TypeInd, p_LinkID, p_UserID, p_PCID, p_SiteID,
        p_StatusInd, IFNULL(p_StatusDate, NOW()), p_DueDate, p_InvoicePrintedDate, IFNULL(p_RaisedDate, NOW()), p_RaisedSiteID,
        p_SaleLinkID, p_LocationInd, p_AccountTypeInd, p_ProFormaInd, IFNULL(p_AddToBasket, 0));
END //

CREATE OR REPLACE PROCEDURE GCUSP_InsertSalesInvoiceProduct(IN p_SalesInvoiceID INT, IN p_ProductCounter INT, IN p_ProductID NVARCHAR(15),
    IN p_PriceLevelID NVARCHAR(15), IN p_TimeBandID NVARCHAR(15), IN p_TaxCodeID NVARCHAR(15), IN p_TaxRate DECIMAL(18,2),
    IN p_Quantity DECIMAL(18,2), IN p_Amount DECIMAL(18,2))
BEGIN
    INSERT INTO SalesInvoiceProducts (SalesInvoiceID, ProductCounter, ProductID, PriceLevelID, TimeBandID, TaxCodeID, TaxRate, Quantity, Amount)
    VALUES (p_SalesInvoiceID, p_ProductCounter, p_ProductID, p_PriceLevelID, NULLIF(p_TimeBandID, ''), p_TaxCodeID, p_TaxRate,
        p_Quantity, p_Amount);
END //

DELIMITER ;
