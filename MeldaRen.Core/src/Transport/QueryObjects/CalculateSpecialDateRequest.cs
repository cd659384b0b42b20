/*
 * Carries a user field id and an actual date for calculating a special date; its validation
 * accepts every value and returns no error message.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class CalculateSpecialDateRequest : BaseRequestObject
    {
        public int UserFieldId { get; set; }
        public DateTime ActualDate { get; set; }
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
