/*
 * Builds user objects from ADO.NET DataRow values. Populate fills a User from one row,
 * PopulateUserGroups turns a set of rows into UserGroup entries, and SiteGroup.PopulateSites turns
 * rows into Sites. Every copy is guarded by a DBNull check, so a null column leaves the property
 * as it was. A User's SiteGroup gets only its ID from the user row. Its Sites list stays null
 * until PopulateSites is called, just as User.UserGroups stays null until PopulateUserGroups runs.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    public class User : IUser
    {
        public string ID { get; set; }
        public string Name { get; set; }

        public string JobTitle { get; set; }
        public string CardID { get; set; }
        public SiteGroup SiteGroup { get; set; }

        public byte UserLockedInd { get; set; }
        public byte PreferredLanguage { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Stays null until PopulateUserGroups runs, so code that reads it before then has to
        /// handle null.
        /// </summary>
        public List<UserGroup> UserGroups = null;
        public User() { }
        public User(string userID, bool isDeletedUser)
        {
            this.ID = userID;
            this.IsDeleted = isDeletedUser;
        }

        public void Populate(DataRow dr)
        {
            // The DataRow indexer throws if a named column is missing from the table. The source
            // table therefore needs all seven columns, even when their values are null.
            if (dr["ID"] != DBNull.Value) this.ID = dr["ID"].ToString();
            if (dr["Name"] != DBNull.Value) this.Name = dr["Name"].ToString();
            if (dr["JobTitle"] != DBNull.Value) this.JobTitle = dr["JobTitle"].ToString();
            if (dr["CardID"] != DBNull.Value) this.CardID = dr["CardID"].ToString();
            // The direct cast unboxes, so the column must hold a byte value. A boxed int here
            // would throw InvalidCastException, not convert.
            if (dr["UserLockedInd"] != DBNull.Value) this.UserLockedInd = (byte)dr["UserLockedInd"];
            if (dr["PreferredLanguage"] != DBNull.Value) this.PreferredLanguage = (byte)dr["PreferredLanguage"];
            // A non-null SiteGroupID replaces any earlier SiteGroup with a new one holding only
            // the ID, which drops any sites already loaded into the old one.
            if (dr["SiteGroupID"] != DBNull.Value) this.SiteGroup = new SiteGroup(dr["SiteGroupID"].ToString());
        }

        public void PopulateUserGroups(DataRow[] dr)
        {
            // Each call builds a fresh list, so calling twice replaces the groups rather than
            // duplicating them. Rows whose UserGroupID is null are skipped, so the count can be
            // lower than dr.Length.
            this.UserGroups = new List<UserGroup>();
            for (int i = 0; i < dr.Length; i++)
            {
                if (dr[i]["UserGroupID"] != DBNull.Value) UserGroups.Add(new UserGroup(dr[i]));
            }
        }
    }

    public class UserGroup : IUser
    {
        public string ID { get; set; }

        public UserGroup() { }
        public UserGroup(DataRow dr)
        {
            this.Populate(dr);
        }
        public void Populate(DataRow dr)
        {
            if (dr["UserGroupID"] != DBNull.Value) this.ID = dr["UserGroupID"].ToString();
        }
    }

    public class SiteGroup
    {
        public string ID { get; set; }

        public List<Sites> Sites = null;
        
        public SiteGroup() { }
        public SiteGroup(string Id)
        {
            this.ID = Id;
        }

        public void PopulateSites(DataRow[] dr)
        {
            // Like PopulateUserGroups, this replaces the list on every call and skips rows with a
            // null SiteID. For example, three rows with one null SiteID yield two Sites.
            this.Sites = new List<Sites>();
            for (int i = 0; i < dr.Length; i++)
            {
                if (dr[i]["SiteID"] != DBNull.Value) this.Sites.Add(new Sites(dr[i]["SiteID"].ToString()));
            }
        }
    }

    public class Sites
    {
        public string ID { get; set; }

        public Sites() { }

        public Sites(string siteID)
        {
            this.ID = siteID;
        }
    }
}
