-- Till layouts (001 Till/*, through 006 Data/Till.cs): a till (POS_Till, its TypeInd the TillType: 0 EPOS,
-- 1 system monitor, 2 check-in, 3 configuration) for a device type and a site group, and its grid items
-- (POS_TillDetails), each of an item type. Names are unique: the saves find a till by its name.
CREATE TABLE IF NOT EXISTS POS_DeviceTypes (
    ID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL UNIQUE
);
-- Data/Till.cs asks for device type 1 as Desktop, 2 as Tablet, any other as Phone
INSERT IGNORE INTO POS_DeviceTypes (ID, Name) VALUES (1, 'Desktop'), (2, 'Tablet'), (3, 'Phone');

-- site groups and their sites: a till is for the sites of its group
CREATE TABLE IF NOT EXISTS SiteGroups (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS SiteGroupSites (
    SiteGroupID NVARCHAR(15) NOT NULL,
    SiteID NVARCHAR(15) NOT NULL,
    PRIMARY KEY (SiteGroupID, SiteID)
);

CREATE TABLE IF NOT EXISTS POS_WidgetTypes (
    ID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS POS_PresentationTypes (
    ID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS POS_TillItemTypes (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ItemName NVARCHAR(50) NOT NULL UNIQUE,
    ItemDescription NVARCHAR(100) NOT NULL,
    TypeInd TINYINT NOT NULL DEFAULT 0,
    IsLookup TINYINT(1) NOT NULL DEFAULT 0,
    IsItem TINYINT(1) NOT NULL DEFAULT 0,
    IsColorable TINYINT(1) NOT NULL DEFAULT 0,
    IsMandatory TINYINT(1) NOT NULL DEFAULT 0,
    IsMultiTabbed TINYINT(1) NOT NULL DEFAULT 0,
    DisplayOrder INT NULL,
    WidgetTypeId INT NULL,
    PresentationTypeId INT NULL
);

CREATE TABLE IF NOT EXISTS POS_Till (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL UNIQUE,
    Description NVARCHAR(100) NULL,
    DeviceTypeId INT NOT NULL,
    SiteGroupId NVARCHAR(15) NULL,
    TypeInd TINYINT NOT NULL DEFAULT 0,
    IsSystem TINYINT(1) NOT NULL DEFAULT 0,
    IsDeleted TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS POS_TillDetails (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TillID INT NOT NULL,
    TillItemTypeID INT NOT NULL,
    Col INT NOT NULL, `Row` INT NOT NULL, ColSize INT NOT NULL, RowSize INT NOT NULL,
    ValueId TEXT NULL,
    TextColor NVARCHAR(9) NULL, BackColor NVARCHAR(9) NULL,
    KEY (TillID)
);

DELIMITER //

-- a till's columns as ReadDataReaderForTill takes them
CREATE OR REPLACE VIEW POS_TillList AS
    SELECT t.ID, t.Name, t.Description, t.DeviceTypeId, d.Name AS DeviceType, g.Description AS SiteGroup,
        t.SiteGroupId, t.IsSystem, t.IsDeleted, t.TypeInd
    FROM POS_Till t JOIN POS_DeviceTypes d ON d.ID = t.DeviceTypeId LEFT JOIN SiteGroups g ON g.ID = t.SiteGroupId //

-- the tills for a site (its site groups') and device type, or one till; an empty site or device type is any
CREATE OR REPLACE PROCEDURE GCUSP_GetTills(IN p_SiteID NVARCHAR(15), IN p_DeviceType NVARCHAR(35), IN p_TillId INT)
BEGIN
    SELECT l.* FROM POS_TillList l
    WHERE (p_TillId IS NULL OR l.ID = p_TillId)
      AND (IFNULL(p_SiteID, '') = '' OR l.SiteGroupId IN (SELECT s.SiteGroupID FROM SiteGroupSites s WHERE s.SiteID = p_SiteID))
      AND (IFNULL(p_DeviceType, '') = '' OR l.DeviceType = p_DeviceType)
    ORDER BY l.Name;
END //

-- the tills of a site group, device type and a description containing the text; a filter not given is any
CREATE OR REPLACE PROCEDURE GCUSP_FilterTills(IN p_SiteGroupID NVARCHAR(15), IN p_DeviceTypeName NVARCHAR(25),
    IN p_Description NVARCHAR(100))
BEGIN
    SELECT l.* FROM POS_TillList l
    WHERE (p_SiteGroupID IS NULL OR l.SiteGroupId = p_SiteGroupID)
      AND (p_DeviceTypeName IS NULL OR l.DeviceType = p_DeviceTypeName)
      AND (p_Description IS NULL OR l.Description LIKE CONCAT('%', p_Description, '%'))
    ORDER BY l.Name;
END //

-- the items of a till by id or by name, in grid order; ItemDescription (the item a ValueId names) is not kept here
CREATE OR REPLACE PROCEDURE GCUSP_GetTillsDetail(IN p_TillID INT, IN p_TillName NVARCHAR(35))
BEGIN
    SELECT it.ItemName AS TillItemTypeName, it.ItemDescription AS Description, d.Col, d.`Row`, d.ColSize, d.RowSize,
        d.ValueId, w.Name AS WidgetType, p.Name AS PresentationType, it.WidgetTypeId, it.PresentationTypeId, it.IsLookup,
        NULL AS ItemDescription, it.IsItem, d.BackColor, d.TextColor, it.IsColorable, it.DisplayOrder, it.IsMultiTabbed,
        it.IsMandatory
    FROM POS_TillDetails d JOIN POS_Till t ON t.ID = d.TillID JOIN POS_TillItemTypes it ON it.ID = d.TillItemTypeID
        LEFT JOIN POS_WidgetTypes w ON w.ID = it.WidgetTypeId LEFT JOIN POS_PresentationTypes p ON p.ID = it.PresentationTypeId
    WHERE t.ID = p_TillID OR t.Name = p_TillName
    ORDER BY d.`Row`, d.Col, d.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetTillItemTypes()
BEGIN
    SELECT it.ID, it.ItemName, it.ItemDescription, it.IsLookup, it.IsItem, it.IsColorable, it.IsMandatory,
        w.Name AS WidgetName, p.Name AS PresentationName, it.TypeInd
    FROM POS_TillItemTypes it LEFT JOIN POS_WidgetTypes w ON w.ID = it.WidgetTypeId
        LEFT JOIN POS_PresentationTypes p ON p.ID = it.PresentationTypeId
    ORDER BY it.DisplayOrder, it.ID;
END //

-- adds or updates the till of that name; the site group comes as its id or its description (the caller
-- passes the till's SiteGroup text), the device type by name
CREATE OR REPLACE PROCEDURE GCUSP_InsertUpdatePOS_TILL(IN p_Name NVARCHAR(50), IN p_SiteGroupId NVARCHAR(50),
    IN p_Description NVARCHAR(100), IN p_DeviceTypeName NVARCHAR(50), IN p_TypeInd INT)
BEGIN
    INSERT INTO POS_Till (Name, Description, DeviceTypeId, SiteGroupId, TypeInd)
    VALUES (p_Name, p_Description, (SELECT d.ID FROM POS_DeviceTypes d WHERE d.Name = p_DeviceTypeName),
        (SELECT g.ID FROM SiteGroups g WHERE g.ID = p_SiteGroupId OR g.Description = p_SiteGroupId LIMIT 1), p_TypeInd)
    ON DUPLICATE KEY UPDATE Description = VALUES(Description), DeviceTypeId = VALUES(DeviceTypeId),
        SiteGroupId = VALUES(SiteGroupId), TypeInd = VALUES(TypeInd);
END //

CREATE OR REPLACE PROCEDURE GCUSP_DeletePOS_TillDetailsForPOSTill(IN p_Name NVARCHAR(50))
BEGIN
    DELETE d FROM POS_TillDetails d JOIN POS_Till t ON t.ID = d.TillID WHERE t.Name = p_Name;
END //

-- an item of the named till, its item type by name
CREATE OR REPLACE PROCEDURE GCUSP_InsertUpdatePOS_TillDetail(IN p_TillName NVARCHAR(50), IN p_TillItemTypeName NVARCHAR(50),
    IN p_ColSize INT, IN p_RowSize INT, IN p_Col INT, IN p_Row INT, IN p_ValueId TEXT, IN p_TextColor NVARCHAR(9),
    IN p_BackColor NVARCHAR(9))
BEGIN
    INSERT INTO POS_TillDetails (TillID, TillItemTypeID, Col, `Row`, ColSize, RowSize, ValueId, TextColor, BackColor)
    VALUES ((SELECT t.ID FROM POS_Till t WHERE t.Name = p_TillName),
        (SELECT it.ID FROM POS_TillItemTypes it WHERE it.ItemName = p_TillItemTypeName),
        p_Col, p_Row, p_ColSize, p_RowSize, p_ValueId, p_TextColor, p_BackColor);
END //

CREATE OR REPLACE PROCEDURE GCUSP_DeletePOS_TILL(IN p_TillId INT)
BEGIN
    DELETE FROM POS_TillDetails WHERE TillID = p_TillId;
    DELETE FROM POS_Till WHERE ID = p_TillId;
END //

DELIMITER ;
