-- SAMPLE class screens (001 Classes/* and Cerberus), after Seed.sql: the hall (resource product 1901 of the site
-- group 1) with the yoga class (activity 1901, booking 1901) running all day today, priced by its fee (product 1902,
-- 5.00); Gina (with a picture) and Hank are booked on it; the squash court (1903) has no class. IDs 1900-1999; running
-- it again puts them back as they were (the dates follow today).
SET @site = '1';

REPLACE INTO Products (ID, Description, ResourceInd, SiteGroupId, Price) VALUES
    ('1901', 'Main hall', 1, @site, 0), ('1902', 'Yoga class fee', 0, NULL, 5), ('1903', 'Squash court', 1, @site, 8);
REPLACE INTO ActivityGroups (ID, Description) VALUES ('1901', 'Yoga');
REPLACE INTO Activities (ID, Description, ProductID, ActivityGroupId, SiteID, Type, BookAllSlotsInd, Duration, StartTimeFrequency, MaxBookees) VALUES
    ('1901', 'Yoga', '1901', '1901', @site, 1, 0, 1439, 1440, 12);
DELETE FROM ActivityPricedProducts WHERE ActivityID = '1901';
INSERT INTO ActivityPricedProducts (ActivityID, ProductID, Quantity) VALUES ('1901', '1902', 1);

DELETE FROM Members WHERE ID BETWEEN 1900 AND 1999;
INSERT INTO Members (ID, CardId, SiteId, FirstNames, LastName, Gender, BirthDate, JoinDate, AddedDate, StatusId, StatusDate, PriceLevelId) VALUES
    (1901, '1901', @site, 'Gina', 'Yogi', 2, '1985-04-05', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD'),
    (1902, '1902', @site, 'Hank', 'Stretch', 1, '1979-10-11', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD');
REPLACE INTO MemberPictures (MemberID, Picture, SiteID, LastEditDate) VALUES
    (1901, FROM_BASE64('/9j/4AAQSkZJRgABAQEAYABgAAD/2wBDAA0JCgsKCA0LCgsODg0PEyAVExISEyccHhcgLikxMC4pLSwzOko+MzZGNywtQFdBRkxOUlNSMj5aYVpQYEpRUk//2wBDAQ4ODhMREyYVFSZPNS01T09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT0//wAARCABQAEADASIAAhEBAxEB/8QAFgABAQEAAAAAAAAAAAAAAAAAAAQC/8QAFRABAQAAAAAAAAAAAAAAAAAAABL/xAAWAQEBAQAAAAAAAAAAAAAAAAAAAwX/xAAVEQEBAAAAAAAAAAAAAAAAAAAAEf/aAAwDAQACEQMRAD8AxBCmCGlWbE0EKYIKRNBCmCCkTQQpggpFMEKIITqkTwQoggpE8EKIIKRPBCiCCkUwQoghOqRPBCiCCkTwQoggpE8EKIIKRTBCiCE6pE8EKIIKRPBCiCCkTwQoggpFMEKIITqkTwQoggpE8EKIIKRPBCiCCkf/2Q=='), @site, NOW());
DELETE FROM MemberPictures WHERE MemberID = 1902;

DELETE FROM Bookings WHERE ID BETWEEN 1900 AND 1999;
INSERT INTO Bookings (ID, BookingRef, MemberID, SiteID, StartDate, EndDate, ActivityID, MaxBookees) VALUES
    (1901, 0, 0, @site, CURDATE(), CURDATE() + INTERVAL 1 DAY - INTERVAL 1 SECOND, '1901', 12);
DELETE FROM BookingMembers WHERE BookingID BETWEEN 1900 AND 1999;
INSERT INTO BookingMembers (BookingID, MemberID, BookingRef, AttendedInd, SaleStatusInd) VALUES
    (1901, 1901, 1901, 0, 2), (1901, 1902, 1902, 0, 2);
