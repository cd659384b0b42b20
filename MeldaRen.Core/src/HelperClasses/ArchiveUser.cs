/*
 * Data contract holding one archive-job user id, plus a loader that turns the table from
 * User.GetAllArchiveJobUsers into a list of these objects.
 */
using MeldaRen.Core.Buisness;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
   public class ArchiveUser
    {
        private string _userid;

        [DataMember]
        public string UserId
        {
            get { return _userid; }
            set { _userid = value; }
        }
    

        public List<ArchiveUser> GetAllArchiveUsers()
        {
            DataTable dt = new User().GetAllArchiveJobUsers();
            List<ArchiveUser> archiveUsers = new List<ArchiveUser>();
            foreach (DataRow dr in dt.Rows)
            {
                ArchiveUser au = new ArchiveUser();
                // Only the first column of each row is read. A DBNull there becomes an empty
                // string through ToString, and an empty table yields an empty list.
                au.UserId = dr.ItemArray[0].ToString();
                archiveUsers.Add(au);
            }
            return archiveUsers;
        }
    }
}
