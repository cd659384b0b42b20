/*
 * Pairs a search validation type with the value that the validation uses.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using MeldaRen.Core.Constants.Members;
    using System;

    [Serializable]
    public class SearchValidator
    {
        public SearchValidationType ValidationType { get; set; }
        public string ValidationValue { get; set; }
    }
}
