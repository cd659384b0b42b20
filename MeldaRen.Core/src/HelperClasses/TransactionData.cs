/*
 * A data-contract enum of seven member data categories, each marked EnumMember so the data
 * contract serializer writes it by name.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public enum TransactionData
    {
        [EnumMember]
        Attendance,

        [EnumMember]
        Bookings,

        [EnumMember]
        Communications,

        [EnumMember]
        EventLog,

        [EnumMember]
        Payments,

        [EnumMember]
        Pictures,

        [EnumMember]
        Questionnaires
    }
}
