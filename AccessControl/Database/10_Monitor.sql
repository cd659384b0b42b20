-- The access monitor (MonitorController): the events of swipes and overrides, heartbeats, staff overrides, sites,
-- entry points and member pictures. The events, overrides and heartbeats tables are in 08_Attendance.sql and
-- 01_Tables.sql.

-- member pictures as the mugshot program's database save keeps them (ClientMugshot.BL/src/GCUSP_CreateMemberPicture.sql,
-- the same table): one picture per member
CREATE TABLE IF NOT EXISTS MemberPictures (
    MemberID INT NOT NULL PRIMARY KEY,
    Picture LONGBLOB NOT NULL,
    SiteID VARCHAR(10) NULL,
    PcID VARCHAR(20) NULL,
    UserID VARCHAR(50) NULL,
    LastEditDate DATETIME NOT NULL
);

DELIMITER //

-- the newest event; no row when there is none
CREATE OR REPLACE PROCEDURE GCUSP_GetAccessControlLatestEvent()
BEGIN
    SELECT e.EventID AS EventId FROM AccessControlEvents e ORDER BY e.EventID DESC LIMIT 1;
END //

-- the events after an id, of every site or of the entry points of one, oldest first, with the member's names and the
-- entry point's and its site's descriptions (a non-member's names when no member)
CREATE OR REPLACE PROCEDURE GCUSP_GetAccessControlEvents(IN p_EventId INT, IN p_SiteId NVARCHAR(15))
BEGIN
    SELECT e.EventID AS zIdentity, e.MemberId, e.Swipe, e.Response, e.EntryPoint AS EntryPointID, e.AllowEntry, e.SwipeDate,
        CONCAT_WS(' ', IFNULL(m.FirstNames, e.NonMemberFirstNames), IFNULL(m.LastName, e.NonMemberLastName)) AS MemberName,
        s.Description AS Site, p.Description AS EntryPointDescription, e.TypeInd,
        IFNULL(m.FirstNames, e.NonMemberFirstNames) AS FirstNames, IFNULL(m.LastName, e.NonMemberLastName) AS LastName, m.Title
    FROM AccessControlEvents e
        LEFT JOIN Members m ON m.ID = e.MemberId
        LEFT JOIN EntryPoints p ON p.ID = e.EntryPoint
        LEFT JOIN Sites s ON s.ID = p.SiteID
    WHERE e.EventID > p_EventId AND (p_SiteId IS NULL OR p.SiteID = p_SiteId)
    ORDER BY e.EventID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberPicture(IN p_MemberID INT)
BEGIN
    SELECT p.Picture FROM MemberPictures p WHERE p.MemberID = p_MemberID;
END //

-- every entry point (of the site, when one is given) with its last contact (NULL: none yet)
CREATE OR REPLACE PROCEDURE GCUSP_GetAccessControlHeartbeats(IN p_SiteId NVARCHAR(15))
BEGIN
    SELECT p.ID AS EntryPointID, p.Description, h.LastContact
    FROM EntryPoints p LEFT JOIN AccessControlHeartbeats h ON h.EntryPointID = p.ID
    WHERE p_SiteId IS NULL OR p.SiteID = p_SiteId
    ORDER BY p.ID;
END //

-- the sites whose id or description holds the search text (all without one)
CREATE OR REPLACE PROCEDURE GCUSP_GetSitesAndDescriptions(IN p_SearchText NVARCHAR(50))
BEGIN
    SELECT s.ID, s.Description FROM Sites s
    WHERE p_SearchText IS NULL OR s.ID LIKE CONCAT('%', p_SearchText, '%') OR s.Description LIKE CONCAT('%', p_SearchText, '%')
    ORDER BY s.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetEntryPoints()
BEGIN
    SELECT p.ID, p.Description, p.SiteID, p.SwipeDecoderPrefix, p.ProfileID FROM EntryPoints p ORDER BY p.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_WriteAccessControlOverride(IN p_MemberID INT, IN p_OverrideDate DATETIME, IN p_UserID NVARCHAR(15))
BEGIN
    INSERT INTO AccessControlOverrides (MemberID, OverrideDate, UserID) VALUES (p_MemberID, p_OverrideDate, p_UserID);
END //

-- the member's overrides on the day of the date given, newest first
CREATE OR REPLACE PROCEDURE GCUSP_AccessControlOverriden(IN p_MemberID INT, IN p_Date DATETIME)
BEGIN
    SELECT o.OverrideDate FROM AccessControlOverrides o
    WHERE o.MemberID = p_MemberID AND o.OverrideDate >= DATE(p_Date) AND o.OverrideDate < DATE(p_Date) + INTERVAL 1 DAY
    ORDER BY o.OverrideDate DESC;
END //

-- how many overrides the member had in the last Days days (today and the Days - 1 before it)
CREATE OR REPLACE PROCEDURE GCUSP_GetAccessControlOverrideCount(IN p_MemberID INT, IN p_Days INT)
BEGIN
    SELECT COUNT(*) AS Count FROM AccessControlOverrides o
    WHERE o.MemberID = p_MemberID AND o.OverrideDate >= CURDATE() - INTERVAL (p_Days - 1) DAY;
END //

DELIMITER ;
