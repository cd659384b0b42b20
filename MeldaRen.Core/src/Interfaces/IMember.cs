/*
 * Declares a member with id and name parts, and a full-name builder that can include a title.
 */
namespace MeldaRen.Core.Interfaces
{
    public interface IMember
    {
        int MemberId { get; set; }
        string FistNames { get; set; }
        string LastName { get; set; }


        string GetFullName(bool includeTitle);
    }
}
