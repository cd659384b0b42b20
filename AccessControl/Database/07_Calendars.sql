-- Calendars of subscription types: a row per weekday (RecordTypeInd 1 Sunday .. 7 Saturday) and per dated special
-- day (0), each naming its time band schedule. A subscription is valid at a time only when the schedule of that day
-- has a band holding the time that does not restrict entry: a type without a calendar is valid at no time.
CREATE TABLE IF NOT EXISTS Calendars (
    CalendarId NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS CalendarExceptions (
    CalendarId NVARCHAR(15) NOT NULL,
    CDATE DATETIME NOT NULL,
    RecordTypeInd INT NOT NULL,
    TimeBandScheduleId NVARCHAR(15) NULL,
    PRIMARY KEY (CalendarId, CDATE)
);
CREATE TABLE IF NOT EXISTS TimeBandSchedules (
    TimeBandScheduleId NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS TimeBands (
    TimeBandId NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL,
    RestrictEntryInd TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS TimeBandScheduleExceptions (
    TimeBandScheduleId NVARCHAR(15) NOT NULL,
    TimeBandId NVARCHAR(15) NOT NULL,
    StartTime DATETIME NOT NULL,
    EndTime DATETIME NOT NULL
);

DELIMITER //

-- one row per exception day of the calendar
CREATE OR REPLACE PROCEDURE GCUSP_GetCalendarDetails(IN p_CalendarId NVARCHAR(15))
BEGIN
    SELECT c.CalendarId, c.Description AS CalendarDescription, e.CDATE, e.RecordTypeInd, e.TimeBandScheduleId
    FROM Calendars c JOIN CalendarExceptions e ON e.CalendarId = c.CalendarId
    WHERE c.CalendarId = p_CalendarId
    ORDER BY e.CDATE;
END //

CREATE OR REPLACE PROCEDURE GCUSP_GetTimeBandScheduleExceptionDetails(IN p_TimeBandScheduleId NVARCHAR(15))
BEGIN
    SELECT x.StartTime, x.EndTime, b.RestrictEntryInd, b.Description AS TimeBandDescription, b.TimeBandId,
        s.Description AS TimeBandScheduleDescription, s.TimeBandScheduleId
    FROM TimeBandScheduleExceptions x
    JOIN TimeBandSchedules s ON s.TimeBandScheduleId = x.TimeBandScheduleId
    JOIN TimeBands b ON b.TimeBandId = x.TimeBandId
    WHERE x.TimeBandScheduleId = p_TimeBandScheduleId
    ORDER BY x.StartTime;
END //

DELIMITER ;
