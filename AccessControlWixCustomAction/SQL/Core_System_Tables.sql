-- System database: its configuration, where the installer keeps the version of each script set it ran
-- (ID <AppName>Version, e.g. CoreVersion). The installer reads it before it runs any script, so on a new
-- system this table must be there already (an installed system has it).
CREATE TABLE IF NOT EXISTS SystemConfiguration (
    ID NVARCHAR(50) NOT NULL,
    SiteID NVARCHAR(15) NOT NULL DEFAULT '',
    Val NVARCHAR(2000) NULL,
    PRIMARY KEY (ID, SiteID)
);
