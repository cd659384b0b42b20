-- SAMPLE data for trying the access-control web service (001) with the hardware service (011) and its stand-ins
-- on this machine: not part of the schema. Load it by hand after AccessControl/start.sh:
--   mariadb AccessControl <AccessControl/Database/Sample/Seed.sql
-- (the user 'hardware' lives in the security stand-in: Database/Sample/seed-security.sh). Running it again
-- puts the sample back as it was.
SET @site = '1', @pc = @@hostname;  -- the PC: this machine (MariaDB runs here too)

-- the security service (the stand-in) for every site, and the sites
REPLACE INTO SystemConfiguration (ID, SiteID, Val) VALUES ('SecurityServiceURL', '', 'http://127.0.0.1:18090/Services');
REPLACE INTO Sites (ID, Description) VALUES ('HO', 'Head office'), (@site, 'Sample leisure centre');

-- settings of the access application ("appid" Access): both hardware jobs on, the GAT service, the messages
INSERT IGNORE INTO AppConfiguration (ApplicationID, Category) VALUES
    ('Access', 'Kwik440Access'), ('Access', 'PelnorexAccess'), ('Access', 'MessageSettings'), ('Access', 'GeneralSettings');
DELETE p FROM AppConfigProperty p JOIN AppConfiguration a ON a.AreaID = p.AreaID WHERE a.ApplicationID = 'Access';
INSERT INTO AppConfigProperty (AreaID, PropertyKey, SiteID, PropertyValue)
SELECT a.AreaID, v.k, NULL, v.val FROM AppConfiguration a JOIN (
    SELECT 'Kwik440Access' c, 'UseKwik440' k, 'true' val UNION ALL
    SELECT 'PelnorexAccess', 'UsePelnorex', 'true' UNION ALL
    SELECT 'PelnorexAccess', 'GATDirect', '127.0.0.1:7100' UNION ALL
    SELECT 'MessageSettings', 'WelcomeMessage', 'Welcome' UNION ALL
    SELECT 'MessageSettings', 'WelcomeMessageTimeout', '2000' UNION ALL
    SELECT 'MessageSettings', 'SuccessMessage', 'Enjoy your visit' UNION ALL
    SELECT 'MessageSettings', 'SuccessMessageTimeout', '2000' UNION ALL
    SELECT 'MessageSettings', 'DeniedMessage', 'Please see reception' UNION ALL
    SELECT 'MessageSettings', 'DeniedMessageTimeout', '3000' UNION ALL
    SELECT 'MessageSettings', 'InvalidCardMessage', 'Card not recognised' UNION ALL
    SELECT 'MessageSettings', 'InvalidCardMessageTimeout', '3000' UNION ALL
    SELECT 'GeneralSettings', 'PCID', '1' UNION ALL
    SELECT 'GeneralSettings', 'UserId', 'hardware'
) v ON v.c = a.Category WHERE a.ApplicationID = 'Access';

-- the PC the hardware service runs on (its COMPUTERNAME, which 011's start.sh sets to the host name) and its door
-- board port COM1: 9600 baud (index 5), 8 data bits (index 4), no handshake, no parity, one stop bit,
-- a KwikAccess BT140 (11) reading smart cards (3), board prefix 1 (stored plus one), one board
DELETE d FROM PcDetails d JOIN PCs p ON p.PcID = d.PcID WHERE p.ComputerName = @pc;
DELETE FROM PCs WHERE ComputerName = @pc;
INSERT INTO PCs (ComputerName, SiteID) VALUES (@pc, @site);
SET @pcid = LAST_INSERT_ID();
INSERT INTO PcDetails (PcID, SectionName, ItemName, Val) VALUES
    (@pcid, 'AotfComPort1', 'BaudRate', '5'), (@pcid, 'AotfComPort1', 'Databits', '4'), (@pcid, 'AotfComPort1', 'Handshaking', '0'),
    (@pcid, 'AotfComPort1', 'Parity', '0'), (@pcid, 'AotfComPort1', 'Stopbits', '0'), (@pcid, 'AotfComPort1', 'DeviceType', '11'),
    (@pcid, 'AotfComPort1', 'DeviceSwipeType', '3'), (@pcid, 'AotfComPort1', 'DevicePrefix', '2'), (@pcid, 'AotfComPort1', 'BoardCount', '1');

-- two entry points: board 1 behind prefix 1 ("$1:1:1" to the service) and the GAT reader 127.0.0.1:7101;
-- members without a current subscription are denied, swipes within 10 seconds at the same point are
-- duplicates
REPLACE INTO EntryPoints (ID, SiteID, Description, SwipeDecoderPrefix, Kwik440Ind, Kwik440SlaveNo, Kwik440DoorOpenTime,
    PelnorexReader, DuplicateSwipeDuration, DuplicateSwipeScope) VALUES
    ('1', @site, 'Main turnstile', '1', 1, 0, 5, NULL, 10, 0),
    ('2', @site, 'Gym door', NULL, 2, 0, 5, '127.0.0.1:7101', 10, 0);

-- a member with the card 1001 (and one with 1002 and no subscription)
DELETE FROM Members WHERE CardId IN ('1001', '1002');
INSERT INTO Members (ID, CardId, SiteId, FirstNames, LastName, Gender, BirthDate, JoinDate, AddedDate, StatusId, StatusDate, PriceLevelId) VALUES
    (1001, '1001', @site, 'Ann', 'Example', 2, '1980-05-01', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD'),
    (1002, '1002', @site, 'Bob', 'Sample', 1, '1975-09-12', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD');

-- the calendar of the subscription type: every weekday (rows 1 Sunday .. 7 Saturday, dated in a week that starts on
-- a Sunday) has the schedule ALLDAY, one band 00:00:00-23:59:59 that does not restrict entry; without it no time is
-- valid for the subscription and the entry check answers "Invalid Entry Time"
REPLACE INTO TimeBands (TimeBandId, Description, RestrictEntryInd) VALUES ('ALLDAY', 'All day', 0);
REPLACE INTO TimeBandSchedules (TimeBandScheduleId, Description) VALUES ('ALLDAY', 'Open all day');
DELETE FROM TimeBandScheduleExceptions WHERE TimeBandScheduleId = 'ALLDAY';
INSERT INTO TimeBandScheduleExceptions (TimeBandScheduleId, TimeBandId, StartTime, EndTime) VALUES
    ('ALLDAY', 'ALLDAY', '1900-01-01 00:00:00', '1900-01-01 23:59:59');
REPLACE INTO Calendars (CalendarId, Description) VALUES ('ALLWEEK', 'Every day, all day');
DELETE FROM CalendarExceptions WHERE CalendarId = 'ALLWEEK';
INSERT INTO CalendarExceptions (CalendarId, CDATE, RecordTypeInd, TimeBandScheduleId)
SELECT 'ALLWEEK', '2000-01-01' + INTERVAL d DAY, d, 'ALLDAY' FROM (SELECT 1 d UNION ALL SELECT 2 UNION ALL SELECT 3
    UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6 UNION ALL SELECT 7) w;

-- a monthly subscription (unlimited uses) current for Ann since the start of the month
REPLACE INTO SubscriptionTypes (ID, Description, CalendarID, MaximumUsage, Duration, DurationTypeInd) VALUES ('MONTH', 'Monthly membership', 'ALLWEEK', 0, 1, 2);
DELETE FROM Subscriptions WHERE MemberId IN (1001, 1002);
INSERT INTO Subscriptions (MemberId, SubTypeId, SiteID, CreationDate, StartDate, EndDate, OrginalStartDate) VALUES
    (1001, 'MONTH', @site, NOW(), DATE_FORMAT(CURDATE(), '%Y-%m-01'), LAST_DAY(CURDATE()) + INTERVAL 1 DAY - INTERVAL 1 SECOND,
     DATE_FORMAT(CURDATE(), '%Y-%m-01'));
