/*
 * Declares one call that takes a special-date request and returns its response object.
 */
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;

namespace MeldaRen.Core.Interfaces
{
    public interface IUserField
    {
        CalculateSpecialDateResponse CalculateSpecialDate(CalculateSpecialDateRequest request);
    }
}
