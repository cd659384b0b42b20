namespace Meldaren.Leisure.Security.Entities.Base
{
    /// <summary>
    /// Defines the permissions types eg Allow
    /// </summary>
    public enum PermissionType
    {
        /// <summary>
        /// Allows permission
        /// </summary>
        Allow = 1,
        /// <summary>
        /// Deny permission
        /// </summary>
        Deny,
        /// <summary>
        /// Current Site permission
        /// </summary>
        CurrentSite,
        /// <summary>
        /// Site Group permission
        /// </summary>
        SiteGroup,
        /// <summary>
        /// No permission
        /// </summary>
        None
    }
}
