-- SAMPLE till layouts (001 Till/*), after Seed.sql: the site groups the Till/siteGroups route names (ALL: sites HO
-- and 1, COMBI: site 1, OTHER: HO), item types, and a desktop till of each till type with a few items
-- (MonitorBase: the configuration layout GET Till/TillDetail/device/... reads), and the setting that lists the
-- item type AttendanceGlobal (ClassAttendanceWidget/InvokeAttendance: only "false" makes Till/tillItemTypes leave it
-- out). IDs 2000-2099; running it again puts them back as they were.
INSERT IGNORE INTO AppConfiguration (ApplicationID, Category) VALUES ('Access', 'ClassAttendanceWidget');
DELETE p FROM AppConfigProperty p JOIN AppConfiguration a ON a.AreaID = p.AreaID
WHERE a.ApplicationID = 'Access' AND a.Category = 'ClassAttendanceWidget';
INSERT INTO AppConfigProperty (AreaID, PropertyKey, SiteID, PropertyValue)
SELECT a.AreaID, 'InvokeAttendance', NULL, 'true' FROM AppConfiguration a
WHERE a.ApplicationID = 'Access' AND a.Category = 'ClassAttendanceWidget';
REPLACE INTO SiteGroups (ID, Description) VALUES ('ALL', 'All Sites'), ('COMBI', 'Combined Group'), ('OTHER', 'Other Site Group');
DELETE FROM SiteGroupSites WHERE SiteGroupID IN ('ALL', 'COMBI', 'OTHER');
INSERT INTO SiteGroupSites (SiteGroupID, SiteID) VALUES ('ALL', 'HO'), ('ALL', '1'), ('COMBI', '1'), ('OTHER', 'HO');

REPLACE INTO POS_WidgetTypes (ID, Name) VALUES (2000, 'Monitor'), (2001, 'Attendance'), (2002, 'Button');
REPLACE INTO POS_PresentationTypes (ID, Name) VALUES (2000, 'Grid'), (2001, 'Tile');
DELETE FROM POS_TillItemTypes WHERE ID BETWEEN 2000 AND 2099;
INSERT INTO POS_TillItemTypes (ID, ItemName, ItemDescription, TypeInd, IsLookup, IsItem, IsColorable, IsMandatory,
    IsMultiTabbed, DisplayOrder, WidgetTypeId, PresentationTypeId) VALUES
    (2000, 'EntryPointMonitor', 'Entry point monitor', 3, 1, 0, 1, 1, 0, 1, 2000, 2000),
    (2001, 'AttendanceGlobal', 'Class attendance', 3, 0, 0, 1, 0, 0, 2, 2001, 2001),
    (2002, 'Label', 'Text label', 3, 0, 0, 1, 0, 0, 3, NULL, NULL),
    (2003, 'Product', 'Product', 0, 1, 1, 1, 0, 0, 1, 2002, 2001),
    (2004, 'Group', 'Product group', 0, 1, 0, 1, 0, 1, 2, 2002, 2000);

DELETE FROM POS_TillDetails WHERE TillID BETWEEN 2000 AND 2099 OR ID BETWEEN 2000 AND 2099;
DELETE FROM POS_Till WHERE ID BETWEEN 2000 AND 2099 OR Name IN ('Reception', 'Access monitor', 'Check-in', 'MonitorBase');
INSERT INTO POS_Till (ID, Name, Description, DeviceTypeId, SiteGroupId, TypeInd, IsSystem) VALUES
    (2000, 'Reception', 'Reception till', 1, 'ALL', 0, 0),
    (2001, 'Access monitor', 'Access monitor screen', 1, 'COMBI', 1, 0),
    (2002, 'Check-in', 'Check-in desk', 1, 'OTHER', 2, 0),
    (2003, 'MonitorBase', 'Monitor base layout', 1, 'ALL', 3, 1);
INSERT INTO POS_TillDetails (ID, TillID, TillItemTypeID, Col, `Row`, ColSize, RowSize, ValueId, TextColor, BackColor) VALUES
    (2000, 2000, 2004, 0, 0, 2, 1, 'SWIM', '#FFFFFF', '#0000FF'),
    (2001, 2000, 2003, 2, 0, 1, 1, 'SWIM-ADULT', '#000000', '#FFFF00'),
    (2002, 2001, 2000, 0, 0, 4, 3, '1', '#FFFFFF', '#000000'),
    (2003, 2002, 2002, 0, 0, 2, 1, 'Welcome', '#000000', '#FFFFFF'),
    (2004, 2003, 2000, 0, 0, 3, 3, '1', '#FFFFFF', '#000000'),
    (2005, 2003, 2001, 3, 0, 1, 3, '', '#000000', '#00FF00'),
    (2006, 2003, 2002, 0, 3, 4, 1, 'Access control', '#000000', '#FFFFFF');
