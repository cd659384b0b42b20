/*
 * Marks attendance changes as a serializable MemberChangeInfo that adds no members of its own.
 */
namespace MeldaRen.Core.Transport.QueryObjects {
    
    [global::System.SerializableAttribute()]
    public class AttendanceChangeInfo : MemberChangeInfo {
    }
}
