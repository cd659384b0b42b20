/*
 * Requires implementers to fill themselves from a single ADO.NET DataRow.
 */
using System.Data;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    public interface IUser
    {
        void Populate(DataRow dr);
    }
}
