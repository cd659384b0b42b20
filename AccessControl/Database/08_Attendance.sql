-- What a swipe leaves behind: attendance at entry points (also the duplicate-swipe check), members' attendance
-- of their bookings, questions asked at a swipe, the access-control events and staff overrides of the monitor.
CREATE TABLE IF NOT EXISTS EntryPointAttendance (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EntryPointID NVARCHAR(15) NOT NULL,
    MemberID INT NOT NULL,
    CardID NVARCHAR(255) NULL,
    Time DATETIME NOT NULL,
    Qty INT NOT NULL DEFAULT 1,
    KEY (CardID, Time), KEY (MemberID, Time)
);
CREATE TABLE IF NOT EXISTS Bookings (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BookingRef INT NOT NULL,
    MemberID INT NOT NULL,
    SiteID NVARCHAR(15) NOT NULL,
    StartDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL,
    AttendedInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KEY (MemberID, StartDate)
);
CREATE TABLE IF NOT EXISTS AccessQuestions (
    zIdentity INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EntryPointID NVARCHAR(15) NULL,
    QuestionText NVARCHAR(255) NOT NULL,
    Timeout INT NOT NULL DEFAULT 5000,
    ActiveInd TINYINT(1) NOT NULL DEFAULT 1
);
CREATE TABLE IF NOT EXISTS AccessQuestionButtons (
    zIdentity INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    QuestionID INT NOT NULL,
    ButtonText NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS AccessControlEvents (
    EventID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Swipe NVARCHAR(255) NULL, MemberId INT NULL, AllowEntry TINYINT(1) NOT NULL, SwipeDate DATETIME NOT NULL,
    Response NVARCHAR(1024) NULL, EntryPoint NVARCHAR(15) NULL,
    NonMemberFirstNames NVARCHAR(25) NULL, NonMemberLastName NVARCHAR(25) NULL, TypeInd INT NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS AccessControlOverrides (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MemberID INT NOT NULL, OverrideDate DATETIME NOT NULL, UserID NVARCHAR(15) NULL,
    KEY (MemberID, OverrideDate)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE GCUSP_RecordEntryPointAttendance(IN p_EntryPointId NVARCHAR(15), IN p_MemberId INT, IN p_Time DATETIME,
    IN p_CardID NVARCHAR(255), IN p_Qty INT)
BEGIN
    INSERT INTO EntryPointAttendance (EntryPointID, MemberID, CardID, Time, Qty) VALUES (p_EntryPointId, p_MemberId, p_CardID, p_Time, IFNULL(p_Qty, 1));
END //

-- DuplicateSwipe 1 when the card (or, with a member given, any card of the member) passed within the last
-- DuplicateSwipeDuration seconds at this entry point (or at any, when none is given)
CREATE OR REPLACE PROCEDURE GCUSP_CheckDuplicateSwipe(IN p_MemberId INT, IN p_EntryPointId NVARCHAR(15), IN p_DuplicateSwipeDuration INT,
    IN p_CardID NVARCHAR(255), IN p_Time DATETIME)
BEGIN
    SELECT CAST(EXISTS (
        SELECT 1 FROM EntryPointAttendance a
        WHERE (p_EntryPointId IS NULL OR a.EntryPointID = p_EntryPointId)
          AND (IF(p_MemberId > 0, a.MemberID = p_MemberId, a.CardID = p_CardID))
          AND a.Time > p_Time - INTERVAL p_DuplicateSwipeDuration SECOND AND a.Time <= p_Time
    ) AS UNSIGNED) AS DuplicateSwipe;
END //

-- the member's bookings (own, or a class booking the member is on) at the entry point's site that the swipe falls in:
-- from the entry point's swipe grace period (minutes) before the start to its exit grace period after the end
CREATE OR REPLACE PROCEDURE GCUSP_GetMemberBookingsWithinSwipeCheckPeriodForEntryPointsSite(IN p_MemberId INT, IN p_EntryPointId NVARCHAR(15))
BEGIN
    SELECT b.ID FROM Bookings b JOIN EntryPoints e ON e.ID = p_EntryPointId AND e.SiteID = b.SiteID
    WHERE (b.MemberID = p_MemberId OR b.ID IN (SELECT m.BookingID FROM BookingMembers m WHERE m.MemberID = p_MemberId))
      AND NOW() >= b.StartDate - INTERVAL IFNULL(e.BookingsSwipeGracePeriod, 0) MINUTE
      AND NOW() < b.EndDate + INTERVAL IFNULL(e.BookingsExitSwipeGracePeriod, 0) MINUTE
    ORDER BY b.StartDate;
END //

-- GCUSP_UpdateBookingMemberAttendance is in 11_Classes.sql (with the class members), ACUSP_GetQuestionForSwipe in
-- 13_Questions.sql (questions for a subscription type)

CREATE OR REPLACE PROCEDURE ACUSP_GetQuestionButtons(IN p_QuestionID INT)
BEGIN
    SELECT b.zIdentity, b.ButtonText FROM AccessQuestionButtons b WHERE b.QuestionID = p_QuestionID ORDER BY b.zIdentity;
END //

CREATE OR REPLACE PROCEDURE GCUSP_WriteAccessControlEvent(IN p_Swipe NVARCHAR(255), IN p_MemberId INT, IN p_AllowEntry TINYINT(1),
    IN p_SwipeDate DATETIME, IN p_Response NVARCHAR(1024), IN p_EntryPoint NVARCHAR(15), IN p_NonMemberFirstNames NVARCHAR(25),
    IN p_NonMemberLastName NVARCHAR(25), IN p_TypeInd INT)
BEGIN
    INSERT INTO AccessControlEvents (Swipe, MemberId, AllowEntry, SwipeDate, Response, EntryPoint, NonMemberFirstNames, NonMemberLastName, TypeInd)
    VALUES (p_Swipe, p_MemberId, IFNULL(p_AllowEntry, 0), IFNULL(p_SwipeDate, NOW()), p_Response, p_EntryPoint, p_NonMemberFirstNames,
        p_NonMemberLastName, IFNULL(p_TypeInd, 0));
    SELECT LAST_INSERT_ID() AS EventID;
END //

-- the member's override of today, when there is one
CREATE OR REPLACE PROCEDURE GCUSP_GetAccessControlOverride(IN p_MemberID INT)
BEGIN
    SELECT o.UserID, o.OverrideDate FROM AccessControlOverrides o
    WHERE o.MemberID = p_MemberID AND o.OverrideDate >= CURDATE()
    ORDER BY o.OverrideDate DESC LIMIT 1;
END //

DELIMITER ;
