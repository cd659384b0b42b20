/*
 * Reads and writes workflows, workflow steps, widgets, widget configuration entries and workflow
 * types through SQL Server stored procedures, using the connection and parameter helpers of
 * BaseDataObject. Most public methods follow the same order: ResetParameters clears the parameter
 * set held on the base object, SetInputParameter adds only the fields or filters that were
 * supplied, and ExecuteScalar or ExecuteStoredProc runs a procedure. A reader loop then maps each
 * row through one of the private ReadDataReaderFor… methods and closes the reader. The string
 * constants are the result-set column names those mappers depend on. Optional columns are copied
 * only when ColumnExists finds them and they are not DBNull, so a missing or null column leaves
 * the property at its default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using Widget = MeldaRen.Core.Transport.Widget;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Keeps no state of its own beyond what the base class holds. The parameter set is reused from
    /// call to call, which is why each procedure call first resets it.
    /// </summary>
    class Workflow : BaseDataObject, IWorkflowData
    {
        #region Variables
        /// <summary>
        /// Column names of the workflow-type rows read by ReadDataReaderForWorkflowType. That
        /// mapper reads AdditionalInfo through WORKFLOW_ADDITIONAL_INFO, which holds the same text
        /// as WORKFLOWTYPE_ADDITIONAL_INFO.
        /// </summary>
        public const string WORKFLOWTYPE_ID = "ID";
        public const string WORKFLOWTYPE_NAME = "Name";
        public const string WORKFLOWTYPE_DESCRIPTION = "Description";
        public const string WORKFLOWTYPE_ADDITIONAL_INFO = "AdditionalInfo";

        /// <summary>
        /// Column names of the workflow rows from GCUSP_FilterWorkFlows. The first seven are read
        /// unconditionally by ReadDataReaderForWorkflow. SiteGroupDescription, AdditionalInfo and
        /// LandingModule are copied only when present and non-null.
        /// </summary>
        public const string WORKFLOW_ID = "ID";
        public const string WORKFLOW_NAME = "Name";
        public const string WORKFLOW_DESCRIPTION = "Description";
        public const string WORKFLOW_TYPE = "Type";
        public const string WORKFLOW_TYPE_DESCRIPTION = "TypeDescription";
        public const string WORKFLOW_SITE_GROUP_ID = "SiteGroupId";
        public const string WORKFLOW_SITE_GROUP_DESCRIPTION = "SiteGroupDescription";
        public const string WORKFLOW_ADDITIONAL_INFO = "AdditionalInfo";
        public const string WORKFLOW_LANDING_MODULE = "LandingModule";
        public const string WORKFLOW_SUCCESS_MESSAGE = "SuccessMessage";

        /// <summary>
        /// Flag columns that ReadDataReaderForWorkflow treats as optional; a row without them
        /// leaves the bool properties false.
        /// </summary>
        public const string WORKFLOW_IS_SYSTEM = "IsSystem";
        public const string WORKFLOW_IS_ACTIVE = "IsActive";
        public const string WORKFLOW_IS_DELETED = "IsDeleted";

        /// <summary>
        /// Column names of the widget rows from GCUSP_GetWorkFlowWidgets. The first four are
        /// required; the mandatory, multiple-allowed and group-name columns are optional.
        /// </summary>
        public const string WIDGET_WIDGET_TYPE_ID = "WidgetTypeId";
        public const string WIDGET_NAME = "Name";
        public const string WIDGET_DESCRIPTION = "Description";
        public const string WIDGET_MODEL_NAME = "ModelName";
        public const string WIDGET_IS_MANDATORY = "IsMandatory";
        public const string WIDGET_IS_MULTIPLE_ALLOWED = "IsMultipleAllowed";
        public const string WIDGET_GROUP_NAME = "GroupName";

        /// <summary>
        /// Column names of the step rows from GCUSP_GetWorkFlowSteps. Each row carries widget name,
        /// model name and description as flat columns, which ReadDataReaderForStep nests into a
        /// Widget object on the step.
        /// </summary>
        public const string STEP_ID = "ID";
        public const string STEP_WIDGET_TYPE_ID = "WidgetTypeId";
        public const string STEP_DESCRIPTION = "Description";
        public const string STEP_SEQUENCE = "Sequence";
        public const string STEP_MODE = "Mode";
        public const string STEP_ADDITIONAL_INFO = "AdditionalInfo";
        public const string STEP_WORKFLOW_ID = "WorkFlowId";
        public const string STEP_WIDGET_NAME = "WidgetName";
        public const string STEP_WIDGET_MODEL_NAME = "WidgetModelName";
        public const string STEP_WIDGET_IS_MANDATORY = "WidgetIsMandatory";
        public const string STEP_WIDGET_DESCRIPTION = "WidgetDescription";
        /// <summary>
        /// Reads the plain GroupName column, not a Widget-prefixed one like the neighbouring step
        /// widget columns.
        /// </summary>
        public const string STEP_WIDGET_GROUP_NAME = "GroupName";

        /// <summary>
        /// Column names of the widget configuration rows. Only the workflow-type and widget-type
        /// ids are required by ReadDataReaderForWidgetConfig; every other column is copied only
        /// when present and non-null.
        /// </summary>
        public const string WIDGET_CONFIG_WORKFLOW_TYPE_ID = "WorkFlowTypeId";
        public const string WIDGET_CONFIG_WIDGET_TYPE_ID = "WidgetTypeId";
        public const string WIDGET_CONFIG_CONFIG_DATA_TYPE_ID = "ConfigDataTypeId";
        public const string WIDGET_CONFIG_NAME = "Name";
        public const string WIDGET_CONFIG_DESCRIPTION = "Description";
        public const string WIDGET_CONFIG_VALUE = "Value";
        public const string WIDGET_CONFIG_DEFAULT_VALUE = "DefaultValue";
        public const string WIDGET_CONFIG_LENGTH = "Length";
        public const string WIDGET_CONFIG_CONTROL_TYPE = "ControlType";
        public const string WIDGET_CONFIG_SEQUENCE = "Sequence";
        public const string WIDGET_CONFIG_IS_MANDATORY = "IsMandatory";
        public const string WIDGET_CONFIG_VALIDATION_REGEX = "ValidationRegex";
        public const string WIDGET_CONFIG_ERROR_MESSAGE = "ErrorMessage";
        public const string WIDGET_CONFIG_CUSTOM_ACTIONS = "CustomActions";


        #endregion

        #region C'tors
        /// <summary>
        /// Passes the database and server names straight to the base class.
        /// </summary>
        public Workflow(string dbName, string serverName)
            : base(dbName, serverName)
		{
		}

        /// <summary>
        /// Uses DatabasePrefix.System as the base-class prefix when none is given.
        /// </summary>
        public Workflow()
            : base(DatabasePrefix.System)
        {

        }

        public Workflow(DatabasePrefix prefix)
            : base(prefix)
        {

        }

        /// <summary>
        /// Passes explicit credentials and the trusted-security choice to the base class.
        /// </summary>
        public Workflow(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }
#endregion

        #region IWorkflowData Members

        /// <summary>
        /// Uses an inline text command rather than a stored procedure and does not reset
        /// parameters. The match is case-insensitive because both sides are lowered, and single
        /// quotes are doubled so the name stays inside the SQL literal. For example, "O'Neil Flow"
        /// becomes 'o''neil flow'. A null workflowName throws at ToLower.
        /// </summary>
        public bool IsWorkflowAlreadyExist(string workflowName)
        {

            var reader = ExecuteCommand(string.Format("select top 1 ID from [dbo].WorkFlow_Detail where Lower(Name) = '{0}' ", workflowName.ToLower().Replace("'", "''")));

            // Acts as an if: the first row read proves a match, so the reader is closed and true
            // is returned at once.
            while (reader.Read())
            {
                reader.Close();
                return true;
            }
            // Reached only when no row came back, so the reader is closed here before returning
            // false.
            reader.Close();

            return false;
        }
        
        /// <summary>
        /// Returns -1 for a null workflow, or when the procedure yields null or DBNull; otherwise
        /// returns the procedure's scalar result as an int.
        /// </summary>
        public int SaveWorkflow(Transport.Workflow workflow)
		{
			int newId = -1;	
			if (workflow != null)
			{
				ResetParameters();
				SetInputParameter("@Name", SqlDbType.NVarChar, 50, workflow.Name);
			    SetInputParameter("@Description", SqlDbType.NVarChar, 50, workflow.Description);
			    SetInputParameter("@Type", SqlDbType.Int, workflow.Type);
			    SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, 15, workflow.SiteGroupId);
                SetInputParameter("@SuccessMessage", SqlDbType.NVarChar, 255, workflow.SuccessMessage);
			    // Size -1 sends the parameter as NVARCHAR(MAX), and a null AdditionalInfo is sent
			    // as an empty string.
			    SetInputParameter("@AdditionalInfo", SqlDbType.NVarChar, -1, workflow.AdditionalInfo ?? "");
			    // @Id is sent only for a positive Id, so a workflow with Id 0 reaches the
			    // procedure without it.
			    if (workflow.Id > 0)
			    {
			        SetInputParameter("@Id", SqlDbType.Int, workflow.Id);
			    }
                // @LandingModule is added only when non-empty; otherwise the procedure receives no
                // such parameter at all.
                if (!string.IsNullOrEmpty(workflow.LandingModule))
                {
                    SetInputParameter("@LandingModule", SqlDbType.NVarChar, 255, workflow.LandingModule);
                }
				object obj = ExecuteScalar("GCUSP_SaveWorkFlow");
				// Guards against both a missing result and a database NULL, because
				// Convert.ToInt32(DBNull.Value) throws InvalidCastException.
				if (obj != null && obj != DBNull.Value)
				{
					newId = Convert.ToInt32(obj);
				}				
			}
			
			return newId;
		}

        /// <summary>
        /// Follows the same -1 convention as SaveWorkflow: -1 comes back for a null step or an
        /// empty scalar result.
        /// </summary>
        public int SaveStep(Step step)
        {
            int newId = -1;
            if (step != null)
            {
                ResetParameters();
                SetInputParameter("@Sequence", SqlDbType.Int, step.Sequence);
                SetInputParameter("@Description", SqlDbType.NVarChar, 50, step.Description);
                SetInputParameter("@Mode", SqlDbType.Int, step.Mode);
                SetInputParameter("@WorkflowId", SqlDbType.Int, step.WorkflowId);
                SetInputParameter("@WidgetTypeId", SqlDbType.Int, step.WidgetTypeId);
                // Unlike the workflow save, AdditionalInfo is passed with no explicit size and
                // without replacing null.
                SetInputParameter("@AdditionalInfo", SqlDbType.NVarChar, step.AdditionalInfo);

                var obj = ExecuteScalar("GCUSP_SaveWorkFlowStep");
                if (obj != null && obj != DBNull.Value)
                {
                    newId = Convert.ToInt32(obj);
                }
            }

            return newId;
        }

        /// <summary>
        /// Runs the delete through ExecuteScalar and discards whatever value it returns.
        /// </summary>
        public void DeleteWorkFlowSteps(int workflowId)
		{
			ResetParameters();
			SetInputParameter("@WorkflowId", SqlDbType.Int, workflowId);
			ExecuteScalar("GCUSP_DeleteWorkFlowSteps");		
		}

        public List<Transport.Workflow> GetWorkflows(int? id, string name, string description, WorkflowType type, string siteGroupId, bool? isSystem, bool? isActive, bool? isDeleted)
		{
            ResetParameters();
            if (id != null)
            {
                SetInputParameter("@ID", SqlDbType.Int, id);
            }
			if(!string.IsNullOrEmpty(name))
			{
				SetInputParameter("@Name", SqlDbType.NVarChar, 50, name);
			}
		    if(!string.IsNullOrEmpty(description))
			{
				SetInputParameter("@Description", SqlDbType.NVarChar, 50, description);
			}
			if(type != WorkflowType.None)
			{
				SetInputParameter("@Type", SqlDbType.Int, type);
			}
			if(!string.IsNullOrEmpty(siteGroupId))
			{
				SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, 15, siteGroupId);
			}
            if (isSystem != null)
            {
                SetInputParameter("@IsSystem", SqlDbType.Bit, isSystem);
            }
            if (isActive != null)
            {
                SetInputParameter("@IsActive", SqlDbType.Bit, isActive);
            }
            if (isDeleted != null)
            {
                SetInputParameter("@IsDeleted", SqlDbType.Bit, isDeleted);
            }

            // Rows are mapped in the order the procedure returns them, each through
            // ReadDataReaderForWorkflow.
            SqlDataReader dr = ExecuteStoredProc("GCUSP_FilterWorkFlows");
			var workflowList = new List<Transport.Workflow>();
			while(dr.Read())
			{
				var workflow = ReadDataReaderForWorkflow(dr);
				workflowList.Add(workflow);
			}
					
			dr.Close();
			return workflowList;
		}

        /// <summary>
        /// Takes no filters; ResetParameters still runs so that parameters left from an earlier
        /// call are not sent.
        /// </summary>
        public List<Widget> GetWidgets()
		{
			ResetParameters();
			SqlDataReader dr = ExecuteStoredProc("GCUSP_GetWorkFlowWidgets");
			var widgetList = new List<Widget>();
			while(dr.Read())
			{
                var widget = ReadDataReaderForWidget(dr);
				widgetList.Add(widget);
			}
					
			dr.Close();
			return widgetList;
		}

        /// <summary>
        /// Returns the workflow's steps in the order the procedure returns them, or an empty list
        /// when it has none.
        /// </summary>
        public List<Step> GetSteps(int workflowId)
		{
			ResetParameters();
			SetInputParameter("@WorkflowId", SqlDbType.Int, workflowId);
			SqlDataReader dr = ExecuteStoredProc("GCUSP_GetWorkFlowSteps");
			var stepList = new List<Step>();
			while(dr.Read())
			{
				var step = ReadDataReaderForStep(dr);
				stepList.Add(step);
			}
					
			dr.Close();
			return stepList;
		}

        /// <summary>
        /// Sets both flags on one workflow and reports success from the procedure's rowCount
        /// column.
        /// </summary>
        public bool UpdateWorkflowConfig(int id, bool isActive, bool isDeleted)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, id);
            SetInputParameter("@IsActive", SqlDbType.Bit, isActive);
            SetInputParameter("@IsDeleted", SqlDbType.Bit, isDeleted);

            int rowCount = 0;
            SqlDataReader dr = ExecuteStoredProc("GCUSP_UpdateWorkflowConfig");
            // When the procedure returns no rows, rowCount stays 0 and the method returns false.
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // Only the first row's rowCount is read, so a first row with rowCount 1 gives
                    // true and any later rows are ignored.
                    rowCount = Convert.ToInt32(dr["rowCount"]);
                    break;
                }

                dr.Close();
            }

            return rowCount > 0;
        }

        /// <summary>
        /// Omits each filter that was not supplied: WorkflowType.None, a null widgetTypeId and a
        /// ConfigDataType equal to zero.
        /// </summary>
        public List<WidgetConfig> GetWidgetConfigs(WorkflowType workFlowType, int? widgetTypeId, ConfigDataType configDataType)
        {
            ResetParameters();
            if(workFlowType != WorkflowType.None)
            {
                SetInputParameter("@WorkFlowTypeId", SqlDbType.Int, workFlowType);
            }
            if (widgetTypeId != null)
            {
                SetInputParameter("@WidgetTypeId", SqlDbType.Int, widgetTypeId);
            }
            if (configDataType != 0)
            {
                SetInputParameter("@ConfigDataTypeId", SqlDbType.Int, configDataType);
            }
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetWidgetConfigs");
            var widgetCofigList = new List<WidgetConfig>();
            while (dr.Read())
            {
                var widgetCofig = ReadDataReaderForWidgetConfig(dr);
                widgetCofigList.Add(widgetCofig);
            }

            dr.Close();
            return widgetCofigList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Id, Name and Description are converted unconditionally. A NULL Id throws
        /// InvalidCastException, while a NULL string column becomes an empty string through
        /// Convert.ToString.
        /// </summary>
        private WorkflowTypeDetails ReadDataReaderForWorkflowType(SqlDataReader dr)
        {
            var workflowType = new WorkflowTypeDetails
            {
                Id = Convert.ToInt32(dr[WORKFLOWTYPE_ID]),
                Name = Convert.ToString(dr[WORKFLOWTYPE_NAME]),
                Description = Convert.ToString(dr[WORKFLOWTYPE_DESCRIPTION]),
            };

            if (ColumnExists(WORKFLOW_ADDITIONAL_INFO, dr) && dr[WORKFLOW_ADDITIONAL_INFO] != null && dr[WORKFLOW_ADDITIONAL_INFO] != DBNull.Value)
            {
                workflowType.AdditionalInfo = Convert.ToString(dr[WORKFLOW_ADDITIONAL_INFO]);
            }

            return workflowType;
        }

        /// <summary>
        /// Type is cast from the stored int without a range check, so an int outside the enum's
        /// named values still produces a WorkflowType value. The optional columns are checked
        /// afterwards one by one.
        /// </summary>
        private Transport.Workflow ReadDataReaderForWorkflow(SqlDataReader dr)
        {
            var workflow = new Transport.Workflow
            {
                Id = Convert.ToInt32(dr[WORKFLOW_ID]),
                Name = Convert.ToString(dr[WORKFLOW_NAME]),
                Description = Convert.ToString(dr[WORKFLOW_DESCRIPTION]),
                Type = (WorkflowType)Convert.ToInt32(dr[WORKFLOW_TYPE]),
                TypeDescription = Convert.ToString(dr[WORKFLOW_TYPE_DESCRIPTION]),
                SiteGroupId = Convert.ToString(dr[WORKFLOW_SITE_GROUP_ID]),
                SuccessMessage = Convert.ToString(dr[WORKFLOW_SUCCESS_MESSAGE]),
            };
            // Each optional column is checked three ways: it must exist in this result set, be
            // non-null and not be DBNull. This lets the same mapper serve procedures that return
            // fewer columns.
            if (ColumnExists(WORKFLOW_SITE_GROUP_DESCRIPTION, dr) && dr[WORKFLOW_SITE_GROUP_DESCRIPTION] != null && dr[WORKFLOW_SITE_GROUP_DESCRIPTION] != DBNull.Value)
            {
                workflow.SiteGroupDescription = Convert.ToString(dr[WORKFLOW_SITE_GROUP_DESCRIPTION]);
            }
            if (ColumnExists(WORKFLOW_ADDITIONAL_INFO, dr) && dr[WORKFLOW_ADDITIONAL_INFO] != null && dr[WORKFLOW_ADDITIONAL_INFO] != DBNull.Value)
            {
                workflow.AdditionalInfo = Convert.ToString(dr[WORKFLOW_ADDITIONAL_INFO]);
            }
            if (ColumnExists(WORKFLOW_LANDING_MODULE, dr) && dr[WORKFLOW_LANDING_MODULE] != null && dr[WORKFLOW_LANDING_MODULE] != DBNull.Value)
            {
                workflow.LandingModule = Convert.ToString(dr[WORKFLOW_LANDING_MODULE]);
            }
            if (ColumnExists(WORKFLOW_IS_SYSTEM, dr) && dr[WORKFLOW_IS_SYSTEM] != null && dr[WORKFLOW_IS_SYSTEM] != DBNull.Value)
            {
                workflow.IsSystem = Convert.ToBoolean(dr[WORKFLOW_IS_SYSTEM]);
            }
            if (ColumnExists(WORKFLOW_IS_ACTIVE, dr) && dr[WORKFLOW_IS_ACTIVE] != null && dr[WORKFLOW_IS_ACTIVE] != DBNull.Value)
            {
                workflow.IsActive = Convert.ToBoolean(dr[WORKFLOW_IS_ACTIVE]);
            }
            if (ColumnExists(WORKFLOW_IS_DELETED, dr) && dr[WORKFLOW_IS_DELETED] != null && dr[WORKFLOW_IS_DELETED] != DBNull.Value)
            {
                workflow.IsDeleted = Convert.ToBoolean(dr[WORKFLOW_IS_DELETED]);
            }

            return workflow;
        }

        /// <summary>
        /// WidgetTypeId, Name, Description and ModelName are required; a NULL WidgetTypeId throws
        /// on conversion.
        /// </summary>
        private Widget ReadDataReaderForWidget(SqlDataReader dr)
        {
            var widget = new Widget
            {
                WidgetTypeId = Convert.ToInt32(dr[WIDGET_WIDGET_TYPE_ID]),
                Name = Convert.ToString(dr[WIDGET_NAME]),
                Description = Convert.ToString(dr[WIDGET_DESCRIPTION]),
                ModelName = Convert.ToString(dr[WIDGET_MODEL_NAME]),
            };

            if (ColumnExists(WIDGET_IS_MANDATORY, dr) && dr[WIDGET_IS_MANDATORY] != null && dr[WIDGET_IS_MANDATORY] != DBNull.Value)
            {
                widget.IsMandatory = Convert.ToBoolean(dr[WIDGET_IS_MANDATORY]);
            }
            if (ColumnExists(WIDGET_IS_MULTIPLE_ALLOWED, dr) && dr[WIDGET_IS_MULTIPLE_ALLOWED] != null && dr[WIDGET_IS_MULTIPLE_ALLOWED] != DBNull.Value)
            {
                widget.IsMultipleAllowed = Convert.ToBoolean(dr[WIDGET_IS_MULTIPLE_ALLOWED]);
            }
            if (ColumnExists(WIDGET_GROUP_NAME, dr) && dr[WIDGET_GROUP_NAME] != null && dr[WIDGET_GROUP_NAME] != DBNull.Value)
            {
                widget.GroupName = Convert.ToString(dr[WIDGET_GROUP_NAME]);
            }
            
            return widget;
        }

        /// <summary>
        /// Builds WidgetInfo inside the initializer so that the optional widget columns below can
        /// be set on it directly.
        /// </summary>
        private Step ReadDataReaderForStep(SqlDataReader dr)
        {
            var step = new Step
            {
                Id = Convert.ToInt32(dr[STEP_ID]),
                WidgetTypeId = Convert.ToInt32(dr[STEP_WIDGET_TYPE_ID]),
                Description = Convert.ToString(dr[STEP_DESCRIPTION]),
                Mode = (StepMode)Convert.ToInt32(dr[STEP_MODE]),
                Sequence = Convert.ToInt32(dr[STEP_SEQUENCE]),
                WorkflowId = Convert.ToInt32(dr[STEP_WORKFLOW_ID]),
                WidgetInfo = new Widget
                {
                    Name = Convert.ToString(dr[STEP_WIDGET_NAME]),
                    ModelName = Convert.ToString(dr[STEP_WIDGET_MODEL_NAME]),
                    Description = Convert.ToString(dr[STEP_WIDGET_DESCRIPTION]),
                }
				            
            };
            if (ColumnExists(STEP_WIDGET_IS_MANDATORY, dr) && dr[STEP_WIDGET_IS_MANDATORY] != null && dr[STEP_WIDGET_IS_MANDATORY] != DBNull.Value)
            {
                step.WidgetInfo.IsMandatory = Convert.ToBoolean(dr[STEP_WIDGET_IS_MANDATORY]);
            }
            // Reads the step's AdditionalInfo through WORKFLOW_ADDITIONAL_INFO, whose text is the
            // same as STEP_ADDITIONAL_INFO's.
            if (ColumnExists(WORKFLOW_ADDITIONAL_INFO, dr) && dr[WORKFLOW_ADDITIONAL_INFO] != null && dr[WORKFLOW_ADDITIONAL_INFO] != DBNull.Value)
            {
                step.AdditionalInfo = Convert.ToString(dr[WORKFLOW_ADDITIONAL_INFO]);
            }
            if (ColumnExists(STEP_WIDGET_GROUP_NAME, dr) && dr[STEP_WIDGET_GROUP_NAME] != null && dr[STEP_WIDGET_GROUP_NAME] != DBNull.Value)
            {
                step.WidgetInfo.GroupName = Convert.ToString(dr[STEP_WIDGET_GROUP_NAME]);
            }
            return step;
        }

        /// <summary>
        /// Only the two type ids are required. Every other field, including the enum-cast
        /// ConfigDataType and ControlType, keeps its default when its column is absent or NULL.
        /// </summary>
        private WidgetConfig ReadDataReaderForWidgetConfig(SqlDataReader dr)
        {
            var widgetConfig = new WidgetConfig
            {
                WorkflowType = (WorkflowType)Convert.ToInt32(dr[WIDGET_CONFIG_WORKFLOW_TYPE_ID]),
                WidgetTypeId = Convert.ToInt32(dr[WIDGET_CONFIG_WIDGET_TYPE_ID])
            };
            if (ColumnExists(WIDGET_CONFIG_CONFIG_DATA_TYPE_ID, dr) && dr[WIDGET_CONFIG_CONFIG_DATA_TYPE_ID] != null && dr[WIDGET_CONFIG_CONFIG_DATA_TYPE_ID] != DBNull.Value)
            {
                widgetConfig.ConfigDataType = (ConfigDataType)Convert.ToInt32(dr[WIDGET_CONFIG_CONFIG_DATA_TYPE_ID]);
            }
            if (ColumnExists(WIDGET_CONFIG_NAME, dr) && dr[WIDGET_CONFIG_NAME] != null && dr[WIDGET_CONFIG_NAME] != DBNull.Value)
            {
                widgetConfig.Name = Convert.ToString(dr[WIDGET_CONFIG_NAME]);
            }
            if (ColumnExists(WIDGET_CONFIG_DESCRIPTION, dr) && dr[WIDGET_CONFIG_DESCRIPTION] != null && dr[WIDGET_CONFIG_DESCRIPTION] != DBNull.Value)
            {
                widgetConfig.Description = Convert.ToString(dr[WIDGET_CONFIG_DESCRIPTION]);
            }
            if (ColumnExists(WIDGET_CONFIG_VALUE, dr) && dr[WIDGET_CONFIG_VALUE] != null && dr[WIDGET_CONFIG_VALUE] != DBNull.Value)
            {
                widgetConfig.Value = Convert.ToString(dr[WIDGET_CONFIG_VALUE]);
            }
            if (ColumnExists(WIDGET_CONFIG_DEFAULT_VALUE, dr) && dr[WIDGET_CONFIG_DEFAULT_VALUE] != null && dr[WIDGET_CONFIG_DEFAULT_VALUE] != DBNull.Value)
            {
                widgetConfig.DefaultValue = Convert.ToString(dr[WIDGET_CONFIG_DEFAULT_VALUE]);
            }
            if (ColumnExists(WIDGET_CONFIG_LENGTH, dr) && dr[WIDGET_CONFIG_LENGTH] != null && dr[WIDGET_CONFIG_LENGTH] != DBNull.Value)
            {
                widgetConfig.Length = Convert.ToInt32(dr[WIDGET_CONFIG_LENGTH]);
            }
            if (ColumnExists(WIDGET_CONFIG_CONTROL_TYPE, dr) && dr[WIDGET_CONFIG_CONTROL_TYPE] != null && dr[WIDGET_CONFIG_CONTROL_TYPE] != DBNull.Value)
            {
                widgetConfig.ControlType = (ControlType)Convert.ToInt32(dr[WIDGET_CONFIG_CONTROL_TYPE]);
            }
            if (ColumnExists(WIDGET_CONFIG_SEQUENCE, dr) && dr[WIDGET_CONFIG_SEQUENCE] != null && dr[WIDGET_CONFIG_SEQUENCE] != DBNull.Value)
            {
                widgetConfig.Sequence = Convert.ToInt32(dr[WIDGET_CONFIG_SEQUENCE]);
            }
            if (ColumnExists(WIDGET_CONFIG_IS_MANDATORY, dr) && dr[WIDGET_CONFIG_IS_MANDATORY] != null && dr[WIDGET_CONFIG_IS_MANDATORY] != DBNull.Value)
            {
                widgetConfig.IsMandatory = Convert.ToBoolean(dr[WIDGET_CONFIG_IS_MANDATORY]);
            }
            if (ColumnExists(WIDGET_CONFIG_VALIDATION_REGEX, dr) && dr[WIDGET_CONFIG_VALIDATION_REGEX] != null && dr[WIDGET_CONFIG_VALIDATION_REGEX] != DBNull.Value)
            {
                widgetConfig.ValidationRegex = Convert.ToString(dr[WIDGET_CONFIG_VALIDATION_REGEX]);
            }
            if (ColumnExists(WIDGET_CONFIG_ERROR_MESSAGE, dr) && dr[WIDGET_CONFIG_ERROR_MESSAGE] != null && dr[WIDGET_CONFIG_ERROR_MESSAGE] != DBNull.Value)
            {
                widgetConfig.ErrorMessage = Convert.ToString(dr[WIDGET_CONFIG_ERROR_MESSAGE]);
            }
            if (ColumnExists(WIDGET_CONFIG_CUSTOM_ACTIONS, dr) && dr[WIDGET_CONFIG_CUSTOM_ACTIONS] != null && dr[WIDGET_CONFIG_CUSTOM_ACTIONS] != DBNull.Value)
            {
                widgetConfig.CustomActions = Convert.ToString(dr[WIDGET_CONFIG_CUSTOM_ACTIONS]);
            }
            
            return widgetConfig;
        }
        
        #endregion

        /// <summary>
        /// Collects the id column of each row as a string; a NULL id becomes an empty string
        /// through ToString on DBNull.
        /// </summary>
        public List<string> GetScreenProfilesWithUserFields()
        {
            ResetParameters();
            var list = new List<string>();
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetScreenProfilesWithUserFields");
            while (dr.Read())
            {
                list.Add(dr["id"].ToString());
            }

            dr.Close();

            return list;
        }
        /// <summary>
        /// Overloads GetWidgetConfigs by argument type. It runs whichever procedure name is passed,
        /// with no parameters, and expects each row to have id and description columns.
        /// </summary>
        public List<LookupItem> GetWidgetConfigs(string  sp)
        {
            ResetParameters();
            SqlDataReader dr = ExecuteStoredProc(sp);
            var list = new List<LookupItem>();
            while (dr.Read())
            {
                // A NULL id or description becomes an empty string, since DBNull.ToString returns
                // an empty string.
                var item = new LookupItem() {Id = dr["id"].ToString(), Description=dr["description"].ToString(),};
                list.Add(item);
            }

            dr.Close();

            return list;
        }

        /// <summary>
        /// Returns null when the procedure yields no row.
        /// </summary>
        public WorkflowTypeDetails GetWorkflowType(int workflowTypeId)
        {
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.Int, workflowTypeId);
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetWorkFlowType");

            WorkflowTypeDetails workflowType = null;
            // The loop overwrites on each row, so if several rows come back the last one is
            // returned.
            while (dr.Read())
            {
                workflowType = ReadDataReaderForWorkflowType(dr);
            }
            dr.Close();
            return workflowType;
        }
    }
}
