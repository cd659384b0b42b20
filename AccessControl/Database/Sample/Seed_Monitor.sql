-- SAMPLE for the access monitor (Monitor/*), after Seed.sql: a second site '2' with the entry points 18 (board 18 behind
-- prefix 18) and 19, the member 1800 (card 1800, no subscription) with a picture (a 64x48 JPEG at 96 dpi, as the
-- mugshot program's database save keeps it; the same picture for 1001), the member 1801, a heartbeat of entry point 18 now (19: none yet) and the
-- override limits of site 2 (3 overrides in 7 days). Running it again puts it back as it was (the events and
-- overrides of members 1800-1899 go).
REPLACE INTO Sites (ID, Description) VALUES ('2', 'Second site');
REPLACE INTO EntryPoints (ID, SiteID, Description, SwipeDecoderPrefix, Kwik440Ind, Kwik440SlaveNo) VALUES
    ('18', '2', 'Pool turnstile', '18', 1, 17),
    ('19', '2', 'Pool exit', NULL, 0, 0);

DELETE FROM Members WHERE ID BETWEEN 1800 AND 1899;
INSERT INTO Members (ID, CardId, SiteId, Title, FirstNames, LastName, Gender, BirthDate, JoinDate, AddedDate, StatusId, StatusDate, PriceLevelId) VALUES
    (1800, '1800', '2', 'Ms', 'Cara', 'Monitor', 2, '1990-03-04', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD'),
    (1801, '1801', '2', 'Mr', 'Dan', 'Monitor', 1, '1988-07-08', '2025-01-01', '2025-01-01', 'A', '2025-01-01', 'STD');
DELETE FROM MemberPictures WHERE MemberID BETWEEN 1800 AND 1899 OR MemberID = 1001;
INSERT INTO MemberPictures (MemberID, Picture, SiteID, PcID, UserID, LastEditDate) VALUES (1800,
    UNHEX(CONCAT(
    'ffd8ffe000104a46494600010101006000600000ffdb0043000a07070807060a0808080b0a0a0b0e18100e0d0d0e1d15161118231f2524',
    '221f2221262b372f26293429212230413134393b3e3e3e252e4449433c48373d3e3bffdb0043010a0b0b0e0d0e1c10101c3b2822283b3b',
    '3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3b3bffc00011080030',
    '004003012200021101031101ffc400160001010100000000000000000000000000000507ffc40016100003000000000000000000000000',
    '0000001461ffc40017010101010100000000000000000000000000050601ffc400161101010100000000000000000000000000001314ff',
    'da000c03010002110311003f00cb968168555a05a17b5bb24a5a05a1556816835924a5a05a1556816835924a5a05a155681683592565a0',
    '5a155681686535a9492968168555a05a0d6492968168555a05a0d6492968168555a05a0d6495968168565a05a193d6a72495a05a159681',
    '683592495a05a159681683592495a05a1596816835927fffd9')),
    '2', NULL, 'hardware', NOW());
INSERT INTO MemberPictures (MemberID, Picture, SiteID, PcID, UserID, LastEditDate)
SELECT 1001, Picture, '1', PcID, UserID, LastEditDate FROM MemberPictures WHERE MemberID = 1800;

DELETE FROM AccessControlEvents WHERE MemberId BETWEEN 1800 AND 1899;
DELETE FROM AccessControlOverrides WHERE MemberID BETWEEN 1800 AND 1899;
DELETE FROM AccessControlHeartbeats WHERE EntryPointID IN ('18', '19');
INSERT INTO AccessControlHeartbeats (EntryPointID, LastContact) VALUES ('18', NOW());

INSERT IGNORE INTO AppConfiguration (ApplicationID, Category) VALUES ('Access', 'EntryOverrides');
DELETE p FROM AppConfigProperty p JOIN AppConfiguration a ON a.AreaID = p.AreaID
WHERE a.ApplicationID = 'Access' AND a.Category = 'EntryOverrides' AND p.SiteID = '2';
INSERT INTO AppConfigProperty (AreaID, PropertyKey, SiteID, PropertyValue)
SELECT a.AreaID, v.k, '2', v.val FROM AppConfiguration a JOIN (
    SELECT 'EntryOverrideDays' k, '7' val UNION ALL SELECT 'NumberofEntryOverrides', '3') v
WHERE a.ApplicationID = 'Access' AND a.Category = 'EntryOverrides';
