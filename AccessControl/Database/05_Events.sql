-- Correspondence held against members (the entry checks look at it), the system event log (GCUSP_WriteEventLog),
-- the access-control events the monitor shows.
CREATE TABLE IF NOT EXISTS Correspondence (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MemberID INT NOT NULL,
    Type TINYINT UNSIGNED NOT NULL,
    Priority SMALLINT NOT NULL DEFAULT 0,
    Subject NVARCHAR(100) NULL, Details NVARCHAR(4000) NULL, Conclusion NVARCHAR(4000) NULL, FileName NVARCHAR(255) NULL,
    RaisedByUserID NVARCHAR(15) NULL, HandlerUserID NVARCHAR(15) NULL,
    RaisedDate DATETIME NOT NULL, ActivateDate DATETIME NOT NULL, ReminderDate DATETIME NOT NULL, NextActionDate DATETIME NOT NULL,
    LastActionDate DATETIME NOT NULL, TerminateDate DATETIME NOT NULL,
    KEY (MemberID)
);

CREATE TABLE IF NOT EXISTS EventLog (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EDateTime DATETIME NOT NULL,
    SiteID NVARCHAR(15) NULL, EventID SMALLINT NOT NULL, UserID NVARCHAR(15) NULL, PCID SMALLINT NULL,
    MemberID INT NULL, BookingID INT NULL, Details NVARCHAR(500) NULL,
    TableName NVARCHAR(50) NULL, FieldName NVARCHAR(100) NULL, FieldFrom NVARCHAR(500) NULL, FieldTo NVARCHAR(500) NULL
);

DELIMITER //

CREATE OR REPLACE PROCEDURE GCUSP_GetMemberCorrespondence(IN p_MemberID INT)
BEGIN
    SELECT c.* FROM Correspondence c WHERE c.MemberID = p_MemberID ORDER BY c.RaisedDate, c.ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_WriteEventLogWithDateTime(IN p_SiteID NVARCHAR(15), IN p_EventID SMALLINT, IN p_UserID NVARCHAR(15),
    IN p_PCID SMALLINT, IN p_MemberID INT, IN p_BookingID INT, IN p_Details NVARCHAR(500), IN p_TableName NVARCHAR(50),
    IN p_FieldName NVARCHAR(100), IN p_FieldFrom NVARCHAR(500), IN p_FieldTo NVARCHAR(500), IN p_EDateTime DATETIME)
BEGIN
    INSERT INTO EventLog (EDateTime, SiteID, EventID, UserID, PCID, MemberID, BookingID, Details, TableName, FieldName, FieldFrom, FieldTo)
    VALUES (IFNULL(p_EDateTime, NOW()), p_SiteID, p_EventID, p_UserID, p_PCID, p_MemberID, p_BookingID, p_Details, p_TableName,
        p_FieldName, p_FieldFrom, p_FieldTo);
    SELECT LAST_INSERT_ID() AS ID;
END //

CREATE OR REPLACE PROCEDURE GCUSP_WriteEventLog(IN p_SiteID NVARCHAR(15), IN p_EventID SMALLINT, IN p_UserID NVARCHAR(15),
    IN p_PCID SMALLINT, IN p_MemberID INT, IN p_BookingID INT, IN p_Details NVARCHAR(500), IN p_TableName NVARCHAR(50),
    IN p_FieldName NVARCHAR(100), IN p_FieldFrom NVARCHAR(500), IN p_FieldTo NVARCHAR(500))
BEGIN
    CALL GCUSP_WriteEventLogWithDateTime(p_SiteID, p_EventID, p_UserID, p_PCID, p_MemberID, p_BookingID, p_Details, p_TableName,
        p_FieldName, p_FieldFrom, p_FieldTo, NOW());
END //

DELIMITER ;
