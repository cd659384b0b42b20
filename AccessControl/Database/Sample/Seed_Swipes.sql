-- SAMPLE swipes other than a member card (001 POST /validate), after Seed.sql: booking refs ($T), a booking
-- barcode, product purchases ($P) and the unpaid invoice of a linked member's primary; member, booking, product,
-- sale and subscription IDs 2100-2199. Running it again puts them back as they were (the dates follow today).
SET @site = '1';

-- the entry point "Pool door" (board 1 behind prefix 21: "$21:1:1") refuses members with unpaid sales (their own
-- or their primary's); it permits the product 2101 and the activities of the resource product 2102
REPLACE INTO EntryPoints (ID, SiteID, Description, SwipeDecoderPrefix, Kwik440Ind, Kwik440SlaveNo, Kwik440DoorOpenTime,
    UnpaidSalesInvoicesInd, DuplicateSwipeDuration, DuplicateSwipeScope) VALUES ('2101', @site, 'Pool door', '21', 1, 0, 5, 2, 0, 0);
DELETE FROM EntryPointRestrictions WHERE EntryPointID = '2101';
INSERT INTO EntryPointRestrictions (EntryPointID, RestrictionID, RestrictionType, RestrictionInd) VALUES
    ('2101', '2101', 4, 2), ('2101', '2102', 1, 2);

REPLACE INTO Products (ID, Description, SecondLanguageDescription) VALUES ('2101', 'Day pass', 'Tagespass'), ('2102', 'Swim lane', 'Schwimmbahn');
REPLACE INTO Activities (ID, Description, ProductID, SwipeCheckPeriod) VALUES ('2101', 'Swimming lesson', '2102', 1);
REPLACE INTO UserGroups (ID, Description) VALUES ('2101', 'Hardware');
REPLACE INTO Users (ID, Name, UserGroupId) VALUES ('hardware', 'Hardware service', '2101');

-- Cara (card 2101, no subscription) has booking ref 2101 today (also as the barcode 00000021014711) and ref 2103
-- yesterday; ref 2102 is a non-member's booking today
DELETE FROM Members WHERE ID BETWEEN 2100 AND 2199;
INSERT INTO Members (ID, CardId, SiteId, FirstNames, LastName, BirthDate, JoinDate, AddedDate, StatusId, StatusDate, PriceLevelId, LinkedTo, PrimaryMemberInd) VALUES
    (2101, '2101', @site, 'Cara', 'Booker', '1990-03-04', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD', 0, 1),
    (2102, '2102', @site, 'Dan', 'Buyer', '1988-07-08', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD', 0, 1),
    (2103, '2103', @site, 'Eve', 'Linked', '2001-11-12', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD', 2104, 0),
    (2104, '2104', @site, 'Finn', 'Primary', '1970-02-03', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD', 0, 1);
-- (rows are deleted by their members and refs, so rows others add with generated IDs keep theirs)
DELETE FROM Bookings WHERE BookingRef BETWEEN 2100 AND 2199 OR MemberID BETWEEN 2100 AND 2199;
INSERT INTO Bookings (ID, BookingRef, MemberID, SiteID, StartDate, EndDate, ActivityID, BookingRefBarcode, NonMemberFirstNames, NonMemberLastName) VALUES
    (2101, 2101, 2101, @site, CURDATE(), CURDATE() + INTERVAL 1 DAY - INTERVAL 1 SECOND, '2101', '00000021014711', NULL, NULL),
    (2102, 2102, 0, @site, CURDATE(), CURDATE() + INTERVAL 1 DAY - INTERVAL 1 SECOND, '2101', NULL, 'Gail', 'Guest'),
    (2103, 2103, 2101, @site, CURDATE() - INTERVAL 1 DAY, CURDATE() - INTERVAL 1 SECOND, '2101', NULL, NULL, NULL);

-- Dan bought a day pass today (purchase 2101, sale 2101) and yesterday (2102); Eve and Finn hold the monthly
-- subscription (2103, 2104), Finn's applies to his links and is unpaid since last week (sale 2103)
DELETE l FROM SalesInvoiceProducts l JOIN SalesInvoices i ON i.ID = l.SalesInvoiceID WHERE i.MemberId BETWEEN 2100 AND 2199;
DELETE FROM SalesInvoices WHERE MemberId BETWEEN 2100 AND 2199;
INSERT INTO SalesInvoices (ID, MemberId, ForMemberId, SiteId, RaisedDate, DueDate, StatusDate, StatusInd, TypeInd, Total, LinkId) VALUES
    (2101, 2102, 2102, @site, NOW(), CURDATE(), NOW(), 2, 0, 8, NULL),
    (2102, 2102, 2102, @site, NOW() - INTERVAL 1 DAY, CURDATE() - INTERVAL 1 DAY, NOW() - INTERVAL 1 DAY, 2, 0, 8, NULL),
    (2103, 2104, 2103, @site, CURDATE() - INTERVAL 7 DAY, CURDATE() - INTERVAL 7 DAY, CURDATE() - INTERVAL 7 DAY, 0, 1, 30, '2104');
INSERT INTO SalesInvoiceProducts (SalesInvoiceID, ProductID, Amount) VALUES (2101, '2101', 8), (2102, '2101', 8);
DELETE FROM ProductMembers WHERE ProductReference BETWEEN 2100 AND 2199;
INSERT INTO ProductMembers (ProductReference, SalesInvoiceId, ProductId, SaleRaisedDate, SiteId) VALUES
    (2101, 2101, '2101', NOW(), @site), (2102, 2102, '2101', NOW() - INTERVAL 1 DAY, @site);
DELETE FROM Subscriptions WHERE MemberId BETWEEN 2100 AND 2199;
INSERT INTO Subscriptions (SubscriptionRef, MemberId, SubTypeId, SiteID, CreationDate, StartDate, EndDate, ApplyToLinksInd) VALUES
    (2103, 2103, 'MONTH', @site, NOW(), DATE_FORMAT(CURDATE(), '%Y-%m-01'), LAST_DAY(CURDATE()) + INTERVAL 1 DAY - INTERVAL 1 SECOND, 0),
    (2104, 2104, 'MONTH', @site, NOW(), DATE_FORMAT(CURDATE(), '%Y-%m-01'), LAST_DAY(CURDATE()) + INTERVAL 1 DAY - INTERVAL 1 SECOND, 1);
DELETE FROM MemberDocuments WHERE MemberId BETWEEN 2100 AND 2199;
INSERT INTO MemberDocuments (ID, MemberId, SubscriptionRef, FileName, Subject, UserID, DateAdded) VALUES
    (2103, 2103, 2103, 'contract-2103.pdf', 'Contract', 'hardware', NOW());
