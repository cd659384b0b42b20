namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Point-of-sale till header; its layout cells are held by TillDetail objects that reference
    /// it.
    /// </summary>
    public class Till
    {
        /// <summary>
        /// Id of Till
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Till Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Till description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Till Device Type ID
        /// </summary>
        public int DeviceTypeId { get; set; }
        /// <summary>
        /// Till device type Name
        /// </summary>
        public string DeviceTypeName { get; set; }
        /// <summary>
        /// Till Site Group
        /// </summary>
        public string SiteGroup { get; set; }
        /// <summary>
        /// siteID
        /// </summary>
        public string SiteGroupId { get; set; }
        /// <summary>
        /// IsSystem value
        /// </summary>
        public bool IsSystem { get; set; }
        /// <summary>
        /// IS Deleted value
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Type indicator of the till
        /// </summary>
        public TillType TypeInd { get; set; }
    }
}
