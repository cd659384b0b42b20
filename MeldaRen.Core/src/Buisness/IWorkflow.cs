using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// The Interface for Workflow
	/// </summary>
	public interface IWorkflow : IBaseDataObject
	{
		/// <summary>
		/// Saves the workflow.
		/// </summary>
		/// <param name="workflow">The workflow.</param>
		/// <returns></returns>
		int SaveWorkflow(Transport.Workflow workflow);

		/// <summary>
		/// Saves the workflow together with its steps and returns an int, as SaveWorkflow does.
		/// </summary>
		int SaveWorkflowWithSteps(Transport.Workflow workflow);

		/// <summary>
		/// Saves the steps against an existing workflow ID.
		/// </summary>
		void SaveSteps(int workflowId, List<Step> steps);

		/// <summary>
		/// Saves one step and returns an int.
		/// </summary>
		int SaveStep(Step step);

		/// <summary>
		/// Gets the workflows.
		/// Parameters are optional, if not specified filter will not be applicable to corresponding column values
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		/// <param name="type">The type.</param>
		/// <param name="siteGroupId">The site group id.</param>
		/// <param name="isSystem">if set to <c>true</c> [is system].</param>
		/// <param name="isActive">if set to <c>true</c> [is active].</param>
		/// <param name="isDeleted">if set to <c>true</c> [is deleted].</param>
		/// <returns></returns>
		List<Transport.Workflow> GetWorkflows(
			int? id,
			string name,
			string description,
			WorkflowType type,
			string siteGroupId,
			bool? isSystem,
			bool? isActive,
			bool? isDeleted);

		List<Widget> GetWidgets();

		List<Step> GetSteps(int workflowId);

		/// <summary>
		/// Checks by name only.
		/// </summary>
		bool IsWorkflowAlreadyExist(string workflowName);

		/// <summary>
		/// Changes only the active and deleted flags of the given workflow.
		/// </summary>
		bool UpdateWorkflowConfig(int id, bool isActive, bool isDeleted);

		/// <summary>
		/// widgetTypeId is nullable, while the workflow type and config data type are required.
		/// </summary>
		List<WidgetConfig> GetWidgetConfigs(WorkflowType workFlowType, int? widgetTypeId, ConfigDataType configDataType);

		List<WorkflowConfiguration> GetWorkflowConfigurations(WorkflowType workFlowType);

		List<string> GetScreenProfilesWithUserFields();

		/// <summary>
		/// Takes the workflow type as an int ID, whereas GetWidgetConfigs takes WorkflowType.
		/// </summary>
		List<Widget> GetWidgets(int workFlowTypeId);
	}
}
