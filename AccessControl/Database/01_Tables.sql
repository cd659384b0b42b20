-- Access control (001) database: the tables the web service's path from the hardware service (011) reads and
-- writes (settings, PCs and their COM ports, entry points, members, cards, subscriptions, swipes, events).
-- MariaDB, reached through the SQL Server stand-in (stubs/SqlServer); AccessControl/start.sh loads the
-- scripts of this folder in name order into the database Web.config names. Columns keep the names 001 and
-- 006 read; bit flags are TINYINT(1), byte-sized codes TINYINT UNSIGNED.

-- application settings (ACUSP_GetConfigProperty): an area per application and category, a value per key
-- and site (a NULL site is the value for every site)
CREATE TABLE IF NOT EXISTS AppConfiguration (
    AreaID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID NVARCHAR(50) NOT NULL,
    Category NVARCHAR(50) NOT NULL,
    UNIQUE KEY (ApplicationID, Category)
);
CREATE TABLE IF NOT EXISTS AppConfigProperty (
    AreaID INT NOT NULL,
    PropertyKey NVARCHAR(100) NOT NULL,
    SiteID NVARCHAR(15) NULL,
    PropertyValue NVARCHAR(2000) NULL,
    UNIQUE KEY (AreaID, PropertyKey, SiteID)
);

-- system configuration per site (GCUSP_SystemConfigurationBySite); SecurityServiceURL is read for site HO
CREATE TABLE IF NOT EXISTS SystemConfiguration (
    ID NVARCHAR(50) NOT NULL,
    SiteID NVARCHAR(15) NOT NULL DEFAULT '',
    Val NVARCHAR(2000) NULL,
    PRIMARY KEY (ID, SiteID)
);

CREATE TABLE IF NOT EXISTS Sites (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(50) NOT NULL
);

-- PCs by computer name and their settings in sections (COM ports: sections <Application>ComPort<n>)
CREATE TABLE IF NOT EXISTS PCs (
    PcID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ComputerName NVARCHAR(50) NOT NULL UNIQUE,
    SiteID NVARCHAR(15) NULL
);
CREATE TABLE IF NOT EXISTS PcDetails (
    PcID INT NOT NULL,
    SectionName NVARCHAR(50) NOT NULL,
    ItemName NVARCHAR(25) NOT NULL,
    Val NVARCHAR(2000) NULL,
    PRIMARY KEY (PcID, SectionName, ItemName)
);

-- entry points and the profiles that override their settings; the *Ind responses are EntrypointResponse
-- codes (0 allow, 1 charge infringement, 2 deny, 3 override); Kwik440Ind is the BarrierDevice (0 doorman,
-- 1 Kwik440 board, 2 Pelnorex/GAT reader); Kwik440SlaveNo is the board number less one
CREATE TABLE IF NOT EXISTS EntryPointProfiles (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    Description NVARCHAR(25) NOT NULL,
    MessagesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    MessagesOfficeInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    NoSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    PrimaryLinkUnpaidSalesInvoicesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    UnpaidSalesInvoicesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedProductInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedSitesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ExpiredSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    InvalidEntryTimeInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    CheckInfringementsInd TINYINT(1) NOT NULL DEFAULT 0,
    RecordAttendanceInd TINYINT(1) NOT NULL DEFAULT 1,
    ExitPointInd TINYINT(1) NOT NULL DEFAULT 0,
    DisplayReceptionInd TINYINT(1) NOT NULL DEFAULT 0,
    DisplayPOSInd TINYINT(1) NOT NULL DEFAULT 0,
    DuplicateSwipeDuration INT NOT NULL DEFAULT 0,
    DuplicateSwipeScope INT NOT NULL DEFAULT 0,
    BookingsSwipeGracePeriod INT NOT NULL DEFAULT 0,
    BookingsExitSwipeGracePeriod INT NOT NULL DEFAULT 0,
    OpenDoorsForDuplicateSwipes TINYINT(1) NOT NULL DEFAULT 0,
    ApplyToAllCardIDs TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS EntryPoints (
    ID NVARCHAR(15) NOT NULL PRIMARY KEY,
    SiteID NVARCHAR(15) NOT NULL,
    Description NVARCHAR(25) NOT NULL,
    SwipeDecoderPrefix NVARCHAR(4) NULL,
    ProfileID NVARCHAR(15) NULL,
    Kwik440Ind TINYINT UNSIGNED NOT NULL DEFAULT 1,
    Kwik440SlaveNo TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Kwik440DoorOpenTime TINYINT UNSIGNED NOT NULL DEFAULT 5,
    PelnorexReader NVARCHAR(50) NULL,
    DoormanCode TINYINT UNSIGNED NULL,
    EquipmentLocationID NVARCHAR(15) NULL,
    BookingEndingSoundFileName NVARCHAR(255) NULL,
    EntryAllowedSoundFileName NVARCHAR(255) NULL,
    EntryDeniedSoundFileName NVARCHAR(255) NULL,
    EntryInfPLSoundFileName NVARCHAR(255) NULL,
    DisplayFullScreenMugshotInd TINYINT(1) NOT NULL DEFAULT 0,
    MessagesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    MessagesOfficeInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    NoSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    PrimaryLinkUnpaidSalesInvoicesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    UnpaidSalesInvoicesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedProductInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedSitesInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RestrictedSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ExpiredSubscriptionsInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    InvalidEntryTimeInd TINYINT UNSIGNED NOT NULL DEFAULT 2,
    CheckInfringementsInd TINYINT(1) NOT NULL DEFAULT 0,
    RecordAttendanceInd TINYINT(1) NOT NULL DEFAULT 1,
    ExitPointInd TINYINT(1) NOT NULL DEFAULT 0,
    DisplayReceptionInd TINYINT(1) NOT NULL DEFAULT 0,
    DisplayPOSInd TINYINT(1) NOT NULL DEFAULT 0,
    DuplicateSwipeDuration INT NULL,
    DuplicateSwipeScope TINYINT UNSIGNED NULL,
    BookingsSwipeGracePeriod INT NULL,
    BookingsExitSwipeGracePeriod INT NULL,
    OpenDoorsForDuplicateSwipes TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS EntryPointRestrictions (
    EntryPointID NVARCHAR(15) NOT NULL,
    RestrictionID NVARCHAR(15) NOT NULL,
    RestrictionType TINYINT UNSIGNED NOT NULL,
    RestrictionInd TINYINT UNSIGNED NOT NULL,
    PRIMARY KEY (EntryPointID, RestrictionType, RestrictionID)
);

-- the last contact of each entry point (monitor heartbeats)
CREATE TABLE IF NOT EXISTS AccessControlHeartbeats (
    EntryPointID NVARCHAR(15) NOT NULL PRIMARY KEY,
    LastContact DATETIME NOT NULL
);
