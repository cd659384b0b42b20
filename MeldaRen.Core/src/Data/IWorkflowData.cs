/*
 * Declares storage of workflows and their steps, and searching workflows by optional filters. It
 * also reads widgets, widget configurations and workflow types, and sets a workflow's active and
 * deleted flags.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface IWorkflowData : IBaseDataObject
    {
        int SaveWorkflow(Transport.Workflow workflow);

        int SaveStep(Step step);

        void DeleteWorkFlowSteps(int workflowId);

        /// <summary>
        /// The nullable filters (id, isSystem, isActive, isDeleted) let a caller leave a criterion
        /// unset, while type is always required.
        /// </summary>
        List<Transport.Workflow> GetWorkflows(int? id, string name, string description
                                        , WorkflowType type, string siteGroupId, bool? isSystem
                                        , bool? isActive, bool? isDeleted);

        List<Widget> GetWidgets();

        List<Step> GetSteps(int workflowId);

        bool IsWorkflowAlreadyExist(string workflowName);
        bool UpdateWorkflowConfig(int id, bool isActive, bool isDeleted);

        List<WidgetConfig> GetWidgetConfigs(WorkflowType workFlowType, int? widgetTypeId
                                                , ConfigDataType configDataType);

        List<LookupItem> GetWidgetConfigs(string sp);

        List<string> GetScreenProfilesWithUserFields();

        WorkflowTypeDetails GetWorkflowType(int workflowTypeId);
    }
}
