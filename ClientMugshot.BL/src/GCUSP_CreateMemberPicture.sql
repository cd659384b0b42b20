-- MariaDB: the member picture procedure that DbManager calls (as MeldaRen.Core's Members.InsertMemberPicture
-- does), for the Pictures database of a prefix (e.g. Leisure_Pictures) behind the SQL Server stand-in.
-- One picture per member: a new picture replaces the old one. Run it in that database, e.g.
--   mariadb -e "CREATE DATABASE IF NOT EXISTS Leisure_Pictures" && mariadb Leisure_Pictures < GCUSP_CreateMemberPicture.sql
CREATE TABLE IF NOT EXISTS MemberPictures (
    MemberID INT NOT NULL PRIMARY KEY,
    Picture LONGBLOB NOT NULL,
    SiteID VARCHAR(10) NULL,
    PcID VARCHAR(20) NULL,
    UserID VARCHAR(50) NULL,
    LastEditDate DATETIME NOT NULL
);

CREATE OR REPLACE PROCEDURE GCUSP_CreateMemberPicture(IN p_MemberID INT, IN p_Image LONGBLOB, IN p_SiteIdForLogging VARCHAR(10),
    IN p_PcIdForLogging VARCHAR(20), IN p_UserIdForLogging VARCHAR(50))
    INSERT INTO MemberPictures (MemberID, Picture, SiteID, PcID, UserID, LastEditDate)
    VALUES (p_MemberID, p_Image, p_SiteIdForLogging, p_PcIdForLogging, p_UserIdForLogging, NOW())
    ON DUPLICATE KEY UPDATE Picture = VALUES(Picture), SiteID = VALUES(SiteID), PcID = VALUES(PcID), UserID = VALUES(UserID),
        LastEditDate = VALUES(LastEditDate);
