-- SAMPLE question at a swipe (001 POST /validate, then POST /ButtonPressed), after Seed.sql; IDs 2200-2299. Running it
-- again puts it back as it was (the members' attendance and sales gone).
SET @site = '1';

-- the members with a current subscription of the type 2201 are asked at the main turnstile (entry point 1) whether
-- they are going to the gym: "Yes" (button 2201) sells them a gym session (product 2201) and records them at the gym
-- door (entry point 2) too, "No" (2202) does nothing more
REPLACE INTO SubscriptionTypes (ID, Description, CalendarID, MaximumUsage, Duration, DurationTypeInd) VALUES ('2201', 'Monthly membership and gym', 'ALLWEEK', 0, 1, 2);
REPLACE INTO Products (ID, Description, Price) VALUES ('2201', 'Gym session', 3.50);
DELETE FROM AccessQuestions WHERE zIdentity BETWEEN 2200 AND 2299;
INSERT INTO AccessQuestions (zIdentity, EntryPointID, QuestionText, Timeout, SubTypeID) VALUES (2201, '1', 'Are you going to the gym?', 5000, '2201');
DELETE FROM AccessQuestionButtons WHERE zIdentity BETWEEN 2200 AND 2299;
INSERT INTO AccessQuestionButtons (zIdentity, QuestionID, ButtonText) VALUES (2201, 2201, 'Yes'), (2202, 2201, 'No');
DELETE FROM AccessQuestionButtonActions WHERE zIdentity BETWEEN 2200 AND 2299;
INSERT INTO AccessQuestionButtonActions (zIdentity, ButtonID, ProductID, EntryPointID) VALUES (2201, 2201, '2201', '2');

-- what a sale at the turnstile is paid with, and the invoice numbers of the site
INSERT IGNORE INTO AppConfiguration (ApplicationID, Category) VALUES ('Access', 'QuestionSettings');
DELETE p FROM AppConfigProperty p JOIN AppConfiguration a ON a.AreaID = p.AreaID WHERE a.ApplicationID = 'Access' AND a.Category = 'QuestionSettings';
INSERT INTO AppConfigProperty (AreaID, PropertyKey, SiteID, PropertyValue)
SELECT a.AreaID, 'PaymentMethod', NULL, 'CASH' FROM AppConfiguration a WHERE a.ApplicationID = 'Access' AND a.Category = 'QuestionSettings';
REPLACE INTO SystemConfiguration (ID, SiteID, Val) VALUES ('NextSalesInvoiceID', @site, '220001');

-- Gus (card 2201) and Hana (card 2202) hold the subscription since the start of the month
DELETE FROM Members WHERE ID BETWEEN 2200 AND 2299;
INSERT INTO Members (ID, CardId, SiteId, FirstNames, LastName, Gender, BirthDate, JoinDate, AddedDate, StatusId, StatusDate, PriceLevelId) VALUES
    (2201, '2201', @site, 'Gus', 'Asked', 1, '1985-06-07', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD'),
    (2202, '2202', @site, 'Hana', 'Asked', 2, '1992-08-09', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD');
DELETE FROM Subscriptions WHERE MemberId BETWEEN 2200 AND 2299;
INSERT INTO Subscriptions (MemberId, SubTypeId, SiteID, CreationDate, StartDate, EndDate, OrginalStartDate)
SELECT r, '2201', @site, NOW(), DATE_FORMAT(CURDATE(), '%Y-%m-01'), LAST_DAY(CURDATE()) + INTERVAL 1 DAY - INTERVAL 1 SECOND,
    DATE_FORMAT(CURDATE(), '%Y-%m-01') FROM (SELECT 2201 r UNION ALL SELECT 2202) m;
DELETE FROM EntryPointAttendance WHERE MemberID BETWEEN 2200 AND 2299;
DELETE p FROM SalesInvoiceProducts p JOIN SalesInvoices i ON i.ID = p.SalesInvoiceID WHERE i.MemberId BETWEEN 2200 AND 2299;
DELETE FROM SalesInvoices WHERE MemberId BETWEEN 2200 AND 2299;
