using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// PermissionItem is a class to return information about a user permission level.
    /// </summary>
    public class PermissionItem
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public PermissionItem()
        {
        }

        #region Properties

        /// <summary>
        /// Group ID of the permission item.
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// Item ID of the permission item. 
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// Permission Level of the permission item. 
        /// </summary>
        public PermissionLevel PermissionLevel { get; set; }
        #endregion
    }

    /// <summary>
    /// PermissionSetInfo is a class to return a user's permission set.
    /// </summary>
    public class PermissionSetInfo
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public PermissionSetInfo()
        {
        }

        #region Properties

        /// <summary>
        /// Login Result.
        /// </summary>
        public LoginResult LoginResult { get; set; }
        /// <summary>
        /// List of permission items.
        /// </summary>
        public System.Collections.Generic.List<PermissionItem> PermissionItems { get; set; }
        #endregion
    }
}
