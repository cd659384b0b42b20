-- Shared database: the tables the installer itself writes. Versions holds a row per installed application
-- (AppName: Access, Meldaren.Core); the permission tables are those RunSetConfigValues fills (a 'None'
-- permission for every feature of an application's roles), kept by the security service.
CREATE TABLE IF NOT EXISTS Versions (
    AppName NVARCHAR(100) NOT NULL PRIMARY KEY,
    VersionNumber NVARCHAR(50) NOT NULL,
    DateFirstInstalledUTC DATETIME NOT NULL,
    DateLastUpdatedUTC DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS Roles (ID INT NOT NULL PRIMARY KEY);
CREATE TABLE IF NOT EXISTS ApplicationRoles (ApplicationID INT NOT NULL, RoleID INT NOT NULL, PRIMARY KEY (ApplicationID, RoleID));
CREATE TABLE IF NOT EXISTS FeatureSets (ID INT NOT NULL PRIMARY KEY, ApplicationID INT NOT NULL);
CREATE TABLE IF NOT EXISTS Features (ID INT NOT NULL PRIMARY KEY, FeatureSetID INT NOT NULL);
CREATE TABLE IF NOT EXISTS PermissionTypes (ID INT NOT NULL PRIMARY KEY, PermissionTypeName NVARCHAR(50) NOT NULL);
CREATE TABLE IF NOT EXISTS Permissions (
    FeatureSetID INT NOT NULL,
    FeatureID INT NOT NULL,
    ApplicationID INT NOT NULL,
    RoleID INT NOT NULL,
    PermissionTypeID INT NOT NULL,
    PRIMARY KEY (FeatureID, FeatureSetID, ApplicationID, RoleID)
);
