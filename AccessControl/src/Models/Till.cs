/*
 * Holds a till's identity, device type and site group, plus system and deleted flags. TillManager
 * fills all of these fields only in FilterTills; other reads fill fewer.
 */
using System;

namespace AccessControl.Models
{
    public class Till
    {
        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Int32 DeviceTypeId { get; set; }
        public String DeviceTypeName { get; set; }
        public String SiteGroupDescription { get; set; }
        public String SiteGroupId { get; set; }
        public Boolean IsSystem { get; set; }
        public Boolean IsDeleted { get; set; }
    }
}
