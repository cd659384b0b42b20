-- Shared database: the permission type the installer gives new permissions.
INSERT IGNORE INTO PermissionTypes (ID, PermissionTypeName) VALUES (1, 'None');
