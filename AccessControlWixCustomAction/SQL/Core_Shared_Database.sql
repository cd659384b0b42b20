-- The databases of the prefix that the Core scripts after this one run in and that an installed system may
-- still lack; the installer's connections need <prefix>_Members and <prefix>_System to be there already.
-- MariaDB, through the SQL Server stand-in; the installer replaces the <DB-...> placeholders.
CREATE DATABASE IF NOT EXISTS <DB-SHARED>
GO
CREATE DATABASE IF NOT EXISTS <DB-PICTURES>
