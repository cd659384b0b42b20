/*
 * One insert of external access-control data; memberId may be null, result is an enum.
 */
using System;

namespace MeldaRen.Core.HelperClasses
{
    public interface IAccessControlHelper
    {
        Enums.AccessControlInsertResult InsertAccessControlExternalData(string originatingApp, int? memberId, string accessID, string integrationID, DateTime dateTimeFrom, DateTime dateTimeTo, int noofswipes);
    }
}
