/*
 * Declares creating, listing, deleting by id or by trigger and value, and activating or
 * deactivating business rules.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public interface IBusinessRules : IBaseDataObject
    {
        void CreateNewBusinessRule(BusinessRule rule);
        void DeleteBusinessRule(int ruleId);
        List<BusinessRule> GetAllBusinessRules();
        /// <summary>
        /// Rules are addressed here by trigger, transition and value rather than by rule id.
        /// </summary>
        void ActivateBusinessRule(string trigger, string transition, string value, bool active);
        void DeleteBusinessRuleByValue(string trigger, string value);
    }
}
