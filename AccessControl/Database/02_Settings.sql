-- Procedures of settings, PCs, entry points and heartbeats (see 01_Tables.sql). MariaDB; parameters are named
-- as the callers' SQL Server parameters without '@' (the SQL Server stand-in matches them by name).
DELIMITER //

-- the value of a setting for the site, else the one for every site; no row when neither is set
CREATE OR REPLACE PROCEDURE ACUSP_GetConfigProperty(IN AppID NVARCHAR(50), IN Category NVARCHAR(50),
    IN PropertyKey NVARCHAR(100), IN SiteID NVARCHAR(15))
BEGIN
    SELECT p.PropertyValue
    FROM AppConfiguration a JOIN AppConfigProperty p ON p.AreaID = a.AreaID
    WHERE a.ApplicationID = AppID AND a.Category = Category AND p.PropertyKey = PropertyKey
      AND (p.SiteID = SiteID OR p.SiteID IS NULL)
    ORDER BY p.SiteID IS NULL
    LIMIT 1;
END //

-- the configuration of a site: the values for every site ('') first, then the site's own (the reader keeps
-- the last value of an ID)
CREATE OR REPLACE PROCEDURE GCUSP_SystemConfigurationBySite(IN SiteID NVARCHAR(15))
BEGIN
    SELECT c.ID, c.SiteID, c.Val
    FROM SystemConfiguration c
    WHERE c.SiteID = SiteID OR c.SiteID = ''
    ORDER BY c.SiteID = SiteID, c.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetPcId(IN ComputerName NVARCHAR(50))
BEGIN
    SELECT p.PcID FROM PCs p WHERE p.ComputerName = ComputerName;
END //

-- the COM port settings of a PC for an application: sections <ApplicationName>ComPort<n>, in order
CREATE OR REPLACE PROCEDURE GCUSP_GetCommPortDetails(IN PcId INT, IN ApplicationName NVARCHAR(50))
BEGIN
    SELECT d.SectionName, d.ItemName, d.Val
    FROM PcDetails d
    WHERE d.PcID = PcId AND d.SectionName LIKE CONCAT(ApplicationName, 'ComPort%')
      AND SUBSTRING(d.SectionName, CHAR_LENGTH(ApplicationName) + 8) REGEXP '^[0-9]+$'
    ORDER BY CAST(SUBSTRING(d.SectionName, CHAR_LENGTH(ApplicationName) + 8) AS UNSIGNED), d.ItemName;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPointsById(IN Id NVARCHAR(15))
BEGIN
    SELECT e.* FROM EntryPoints e WHERE e.ID = Id;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPointsByType(IN Type TINYINT)
BEGIN
    SELECT e.* FROM EntryPoints e WHERE e.Kwik440Ind = Type ORDER BY e.ID;
END //

-- the entry point of a board: its reader prefix and slave number (one-based, stored less one), on the
-- site when one is given
CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPointBySlaveNoAndPrefix(IN Prefix INT, IN SlaveNo INT, IN SiteId NVARCHAR(15))
BEGIN
    SELECT e.ID
    FROM EntryPoints e
    WHERE e.SwipeDecoderPrefix = CAST(Prefix AS CHAR) AND e.Kwik440SlaveNo + 1 = SlaveNo
      AND (SiteId IS NULL OR e.SiteID = SiteId)
    ORDER BY e.ID;
END //

-- one profile, or all when none is named
CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPointProfiles(IN ProfileId NVARCHAR(15))
BEGIN
    SELECT p.* FROM EntryPointProfiles p
    WHERE ProfileId IS NULL OR ProfileId = '' OR p.ID = ProfileId
    ORDER BY p.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPointRestrictionsById(IN EntryPointId NVARCHAR(15))
BEGIN
    SELECT r.EntryPointID, r.RestrictionID, r.RestrictionInd, r.RestrictionType
    FROM EntryPointRestrictions r WHERE r.EntryPointID = EntryPointId
    ORDER BY r.RestrictionType, r.RestrictionID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_WriteAccessControlHeartbeat(IN p_EntryPointID NVARCHAR(15), IN p_LastContact DATETIME)
BEGIN
    INSERT INTO AccessControlHeartbeats (EntryPointID, LastContact) VALUES (p_EntryPointID, p_LastContact)
    ON DUPLICATE KEY UPDATE LastContact = p_LastContact;
END //

DELIMITER ;
