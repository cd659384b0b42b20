/*
 * Forwards requests to create, delete, list and activate business rules to the data-layer
 * BusinessRules class. It builds a fresh data object inside each method, so no state is shared
 * between calls and no call order is needed.
 */
namespace MeldaRen.Core.Buisness
{
    using System.Collections.Generic;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Data;

    /// <summary>
    /// Keeps no fields of its own, and each member delegates one-to-one to a data-layer method.
    /// </summary>
    public class BusinessRules : BaseDataObject, IBusinessRules {

        public void CreateNewBusinessRule(BusinessRule rule) {
            Data.BusinessRules businessRules = new Data.BusinessRules();
            businessRules.CreateNewBusinessRule(rule);
        }

        public void DeleteBusinessRule(int ruleId) {
            Data.BusinessRules businessRules = new Data.BusinessRules();
            businessRules.DeleteBusinessRule(ruleId);
        }

        /// <summary>
        /// Deletes through the data layer's trigger-based delete, matching on trigger and value, so
        /// the caller needs no rule id.
        /// </summary>
        public void DeleteBusinessRuleByValue(string trigger, string value) {
            Data.BusinessRules businessRules = new Data.BusinessRules();
            businessRules.DeleteBusinessRuleByTrigger(trigger, value);
        }

        public List<BusinessRule> GetAllBusinessRules() {
            Data.BusinessRules businessRules = new Data.BusinessRules();
            // Passes a fixed false to the data layer's flag argument, so callers cannot choose
            // that option here.
            return businessRules.GetAllBusinessRules(false);
        }
        
        public void ActivateBusinessRule(string trigger, string transition, string value, bool active) {
            Data.BusinessRules businessRules = new Data.BusinessRules();
            businessRules.ActivateBusinessRule(trigger, transition, value, active);
        }
    }
}
