/*
 * Queries user login, claim set, archive-job user and permission data through stored procedures.
 * GetMatchedDetail, GetClaimSet and GetAllArchiveJobUsers return the raw DataTable from
 * ExecuteDataTable. GetUserPermissionItems turns each row into a PermissionItem. ValidateUser
 * returns the ReturnValue of ExecuteStoredProc. Each method sets its parameters just before the
 * single call that uses them.
 */
using System.Linq;

namespace MeldaRen.Core.Data {
    internal class UserLoginDetail : MeldaRen.Core.Data.BaseObjects.BaseDataObject {
        public UserLoginDetail() {
        }
        public UserLoginDetail(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix databasePrefixName) : base(databasePrefixName) {
        }
        public System.Data.DataTable GetMatchedDetail(string username, string password) {
            SetInputParameter("@UserName", System.Data.SqlDbType.NVarChar, 15, username);
            SetInputParameter("@Password", System.Data.SqlDbType.NVarChar, 10, password);
            return ExecuteDataTable("MC_CheckUserLoginDetails", System.Data.CommandType.StoredProcedure);
        }
        public System.Data.DataTable GetClaimSet(string claimResource, string username) {
            SetInputParameter("@ClaimResource", System.Data.SqlDbType.NVarChar, 25, claimResource);
            SetInputParameter("@UserName", System.Data.SqlDbType.NVarChar, 25, username);
            var dataTable = ExecuteDataTable("MC_GetUserGroupAccessLevelClaimSet", System.Data.CommandType.StoredProcedure);
            return dataTable;
        }
        public System.Collections.Generic.List<MeldaRen.Core.Transport.ResultObjects.PermissionItem> GetUserPermissionItems(string userId, System.Collections.Generic.List<string> accessGroupIds) {
            // Due to the 4k param limit, a group list that is empty or longer than that is passed as null
            string commaSeparatedGroupIds = string.Empty;
            // A null or empty list leaves the string empty. ["G1","G2"] becomes "G1,G2".
            if (accessGroupIds != null && accessGroupIds.Count > 0) {
                commaSeparatedGroupIds = string.Join(",", accessGroupIds.ToArray());
            }
            this.SetInputParameter("@UserName", System.Data.SqlDbType.NVarChar, 25, userId);
            this.SetInputParameter("@CommaSeparatedGroupIDs", System.Data.SqlDbType.NVarChar, 4000, !string.IsNullOrEmpty(commaSeparatedGroupIds) && commaSeparatedGroupIds.Length <= 4000 ? commaSeparatedGroupIds : null);
            var data = ExecuteDataTable("GCUSP_GetUserGroupAccessLevel", System.Data.CommandType.StoredProcedure);
            var permissionItems = data.Rows.Cast<System.Data.DataRow>().Select(row => {
                var permissionItem = new MeldaRen.Core.Transport.ResultObjects.PermissionItem();
                permissionItem.GroupId = System.Convert.ToString(row["GroupID"]);
                permissionItem.ItemId = System.Convert.ToString(row["ItemID"]);
                // AllowedInd is read as text and parsed by Enum.Parse, which accepts a member name
                // or a number. "2" gives the value 2 even if PermissionLevel has no member with
                // that number. An empty or NULL value throws ArgumentException.
                permissionItem.PermissionLevel = (MeldaRen.Core.Constants.PermissionLevel)System.Enum.Parse(typeof(MeldaRen.Core.Constants.PermissionLevel), System.Convert.ToString(row["AllowedInd"]));
                return permissionItem;
            }).ToList();
            return permissionItems;
        }
        public System.Data.DataTable GetAllArchiveJobUsers() {
            var dataTable = ExecuteDataTable("MC_GetArchiveJobUsers", System.Data.CommandType.StoredProcedure);
            return dataTable;
        }
        internal MeldaRen.Core.Data.BaseObjects.BaseDataObject.ReturnValue ValidateUser(string username, string password) {
            // This call names the user parameter @UserId, while GetMatchedDetail sends the same
            // kind of value as @UserName.
            SetInputParameter("@UserId", System.Data.SqlDbType.NVarChar, 15, username);
            SetInputParameter("@Password", System.Data.SqlDbType.NVarChar, 10, password);
            // returnId is passed by reference but never read afterwards. The result is the
            // ReturnValue of the call itself.
            int returnId = -1;
            MeldaRen.Core.Data.BaseObjects.BaseDataObject.ReturnValue retVal = ExecuteStoredProc("GCUSP_ValidateUser", ref returnId);
            return retVal;
        }
    }
}
