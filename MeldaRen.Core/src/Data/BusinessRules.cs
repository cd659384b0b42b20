/*
 * Reads and changes rows of the Business_Rules table through the shared parameter and command
 * helpers of BaseDataObject. Every method follows the same order: clear the parameter set with
 * ResetParameters, add the inputs, run a stored procedure or inline SQL, then close the returned
 * reader. Reading goes through a stored procedure whose rows MapToBusinessRule turns into
 * BusinessRule objects. Deletes and activation run parameterised SQL against the table directly.
 */
using System;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    class BusinessRules : BaseDataObject
    {
        /// <summary>
        /// With no prefix given, the object works against the System database prefix.
        /// </summary>
        public BusinessRules()
            : base(DatabasePrefix.System)
        {
        }

        public BusinessRules(DatabasePrefix prefix)
            : base(prefix)
        { }

        internal List<BusinessRule> GetAllBusinessRules(bool activeOnly = false)
        {
            // Parameters stay on the object between calls, so clearing them first keeps inputs
            // from an earlier call out of this one.
            ResetParameters();
            SetInputParameter("@ActiveOnly", SqlDbType.Bit, activeOnly);
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetAllBusinessRules");

            List<BusinessRule> rulesList = new List<BusinessRule>();
            // A result with no rows gives an empty list, not null.
            while (dr.Read())
            {
                rulesList.Add(MapToBusinessRule(dr));
            }

            dr.Close();
            return rulesList;
        }

        internal void CreateNewBusinessRule(BusinessRule rule)
        {
            ResetParameters();
            SetInputParameter("@Trigger", SqlDbType.NVarChar, rule.Trigger);
            SetInputParameter("@Transition", SqlDbType.NVarChar, rule.Transition);
            SetInputParameter("@Value", SqlDbType.NVarChar, rule.Value);
            SetInputParameter("@Action", SqlDbType.NVarChar, rule.Action);
            SetInputParameter("@ActionResult", SqlDbType.NVarChar, rule.ActionResult);
            SetInputParameter("@ActionConfig", SqlDbType.NVarChar, rule.ActionConfig);
            SetInputParameter("@IsActive", SqlDbType.NVarChar, rule.IsActive);
            SetInputParameter("@ID", SqlDbType.Int, rule.ID);
            SetInputParameter("@ExecutionOrder", SqlDbType.Int, rule.ExecutionOrder);
            SqlDataReader dr = ExecuteStoredProc("GCUSP_InsertBusinessRule");
            dr.Close();
        }

        internal void DeleteBusinessRule(int ruleId)
        {
            base.ResetParameters();
            base.SetInputParameter("@ID", SqlDbType.Int, ruleId);
            SqlDataReader dr = ExecuteCommand("DELETE FROM [dbo].Business_Rules WHERE ID = @ID");
            dr.Close();
        }

        internal void DeleteBusinessRuleByTrigger(string trigger, string value) {
            ResetParameters();
            SetInputParameter("@Value", SqlDbType.NVarChar, value);
            SetInputParameter("@Trigger", SqlDbType.NVarChar, trigger);
            // Only rows where both trigger and value match are removed, so a rule with the same
            // trigger but another value is kept.
            SqlDataReader dr = ExecuteCommand("DELETE FROM [dbo].Business_Rules WHERE [Trigger] = @Trigger AND Value = @Value");
            dr.Close();
        }

        internal void ActivateBusinessRule(string trigger, string transition, string value, bool active)
        {
            ResetParameters();
            SetInputParameter("@Trigger", SqlDbType.NVarChar, trigger);
            SetInputParameter("@Tansition", SqlDbType.NVarChar, transition);
            SetInputParameter("@Value", SqlDbType.NVarChar, value);
            SetInputParameter("@Active", SqlDbType.Bit, active);
            // A rule is switched only when trigger, transition and value all match.
            SqlDataReader dr = ExecuteCommand("UPDATE [dbo].Business_Rules SET IsActive = @Active WHERE [Trigger] = @Trigger AND Transition = @Tansition AND [Value] = @Value");
            dr.Close();
            // RecordsAffected can still be read after the reader is closed. Zero here means no
            // rule matched all three values, and that is reported as an exception rather than
            // passed over.
            if(dr.RecordsAffected == 0)
                throw new Exception(string.Format("No records found for given parameters: trigger: ({0}) Transition: ({1}) Value: ({2})", trigger, transition, value));
        }
        
        /// <summary>
        /// Copies the row at the reader's current position, so the caller must already have called
        /// Read. Text columns holding NULL come back from Convert.ToString as empty strings, while
        /// a NULL in ID, IsActive or ExecutionOrder makes Convert throw.
        /// </summary>
        private BusinessRule MapToBusinessRule(SqlDataReader dr)
        {
            BusinessRule rule = new BusinessRule()
            {
                ID = Convert.ToInt32(dr["ID"]),
                Trigger = Convert.ToString(dr["Trigger"]),
                Transition = Convert.ToString(dr["Transition"]),
                Value = Convert.ToString(dr["Value"]),
                Action = Convert.ToString(dr["Action"]),
                ActionResult = Convert.ToString(dr["ActionResult"]),
                ActionConfig = Convert.ToString(dr["ActionConfig"]),
                IsActive = Convert.ToBoolean(dr["IsActive"]),
                ExecutionOrder = Convert.ToInt32(dr["ExecutionOrder"])
            };

            return rule;
        }
    }
}
