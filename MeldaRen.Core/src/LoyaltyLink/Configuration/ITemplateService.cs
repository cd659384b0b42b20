/*
 * Loads a Member object from the template file named by the caller.
 */
using MeldaRen.Core.LoyaltyLink.BusinessObjects;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    public interface ITemplateService
    {
        Member LoadMemberByTemplateFile(string filename);
    }
}
