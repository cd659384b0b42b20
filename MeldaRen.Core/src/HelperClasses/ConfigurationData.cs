/*
 * Marked for DataContract serialization, so its members 0 to 2 serialize by name.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public enum ConfigurationData
    {
        [EnumMember]
        SubscriptionTypes = 0,
        [EnumMember]
        Products = 1,
        [EnumMember]
        PriceLevels = 2,
    }
}
