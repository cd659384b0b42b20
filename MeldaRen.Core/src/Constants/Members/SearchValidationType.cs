/*
 * Member details a search can be validated against, numbered from zero.
 */
namespace MeldaRen.Core.Constants.Members
{
    public enum SearchValidationType
    {
        BirthDate,

        HomeEmail,

        HomePostCode,

        LastName
        
    }
}
