/*
 * Business layer for workflows, their steps, widgets and widget configuration, delegating storage
 * to an IWorkflowData. That data object is created lazily from the stored connection settings and
 * cached in WorkflowData, which every data-backed method shares. GetWorkflowDataWithPrefix
 * replaces that cached object with one for a prefixed database, so later calls reuse it.
 * Configuration reads fetch all widget configs once, then group them in memory by workflow type
 * and widget type. Depending on each item's data type, its lookup list is parsed from a
 * pipe-separated string or loaded through a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    public class Workflow : IWorkflow, IBaseDataObject
    {
        /// <summary>
        /// Connection settings kept only to build the data object; an empty _serverName selects the
        /// data layer's default constructor instead.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        public Workflow(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) 
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Leaves every setting null, so the data object is built with the data layer's own
        /// defaults unless WorkflowData is assigned first.
        /// </summary>
        public Workflow() 
        {
        }

        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// Settable, so a caller can supply its own IWorkflowData before first use; once set,
        /// GetWorkflowData never replaces it.
        /// </summary>
        public Data.IWorkflowData WorkflowData
        {
            get;
            set;
        }

        /// <summary>
        /// Creates the data object on first call and returns the same instance afterwards, unless
        /// GetWorkflowDataWithPrefix has replaced it.
        /// </summary>
        public Data.IWorkflowData GetWorkflowData()
        {
            if (WorkflowData == null)
            {
                if (string.IsNullOrEmpty(_serverName))
                {
                    WorkflowData = new Data.Workflow();
                }
                else
                {
                    WorkflowData = new Data.Workflow(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }

            return WorkflowData;
        }

        /// <summary>
        /// Always builds a new data object and stores it in WorkflowData, so it also serves later
        /// GetWorkflowData calls.
        /// </summary>
        public Data.IWorkflowData GetWorkflowDataWithPrefix(Data.BaseObjects.BaseDataObject.DatabasePrefix databasePrefix)
        {
            if (string.IsNullOrEmpty(_serverName))
            {
                WorkflowData = new Data.Workflow(databasePrefix);
            }
            else
            {
                //create new data base name with passed prefix. Currently logic works only when data base names are in <prefix>_<postfix> format.
                string[] dbName = _dbName.Split('_');
                // Keeps the part before the first underscore and appends the prefix name, so
                // "Shop_System" with Members becomes "Shop_Members"; a name with no underscore is
                // used whole.
                string newDbName = string.Format("{0}_{1}", dbName[0], databasePrefix);
                WorkflowData = new Data.Workflow(newDbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return WorkflowData;
        }

        /// <summary>
        /// Returns -1 for a null workflow; otherwise the id comes from the data layer.
        /// </summary>
        public int SaveWorkflow(Transport.Workflow workflow)
        {
            int workflowId = -1;
            if (workflow != null)
            {
                Data.IWorkflowData data = GetWorkflowData();
                workflowId = data.SaveWorkflow(workflow);
            }
            return workflowId;
        }

        public int SaveWorkflowWithSteps(Transport.Workflow workflow)
        {
            int workflowId = -1;
            if (workflow != null)
            {
                workflowId = SaveWorkflow(workflow);
                // SaveSteps does nothing when the returned id is not positive, so a failed save
                // stores no steps.
                SaveSteps(workflowId, workflow.Steps);
            }
            return workflowId;
        }

        /// <summary>
        /// Replaces rather than merges: stored steps are deleted first, so a null or empty list
        /// clears them.
        /// </summary>
        public void SaveSteps(int workflowId, List<Step> steps)
        {
            if (workflowId > 0)
            {
                Data.IWorkflowData data = GetWorkflowData();
                data.DeleteWorkFlowSteps(workflowId);

                if (steps != null && steps.Count > 0)
                {
                    foreach (Step step in steps)
                    {
                        // Sets the id on the caller's step objects before each save.
                        step.WorkflowId = workflowId;
                        SaveStep(step);
                    }
                }
            }
        }

        public int SaveStep(Step step)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.SaveStep(step);
        }

        public bool IsWorkflowAlreadyExist(string workflowName)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.IsWorkflowAlreadyExist(workflowName);
        }

        public List<Transport.Workflow> GetWorkflows(int? id, string name, string description, WorkflowType type, string siteGroupId, bool? isSystem, bool? isActive, bool? isDeleted)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.GetWorkflows(id, name, description, type, siteGroupId, isSystem, isActive, isDeleted);
        }

        public List<Widget> GetWidgets()
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.GetWidgets();
        }

        public List<Step> GetSteps(int workflowId)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.GetSteps(workflowId);
        }

        public bool UpdateWorkflowConfig(int id, bool isActive, bool isDeleted)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.UpdateWorkflowConfig(id, isActive, isDeleted);
        }

        public List<WidgetConfig> GetWidgetConfigs(WorkflowType workFlowType, int? widgetTypeId, ConfigDataType configDataType)
        {
            Data.IWorkflowData data = GetWorkflowData();
            return data.GetWidgetConfigs(workFlowType, widgetTypeId, configDataType);
        }

        /// <summary>
        /// Loads every widget config for all workflow and widget types in one call and filters them
        /// in memory per type.
        /// </summary>
        public List<WorkflowConfiguration> GetWorkflowConfigurations(WorkflowType workFlowType)
        {
            List<WorkflowConfiguration> workflowConfigurations = new List<WorkflowConfiguration>();
            List<WidgetConfig> widgetConfigs = GetWidgetConfigs(workFlowType, null, ConfigDataType.None);

            // A specific type is always returned, even with no widgets; for None, each other enum
            // value is tried and kept only if it has widget configurations.
            if (workFlowType != WorkflowType.None)
            {
                WorkflowConfiguration workflowConfiguration = GetWorkflowConfiguration(workFlowType, widgetConfigs);
                workflowConfigurations.Add(workflowConfiguration);
            }
            else
            {
                foreach (WorkflowType configWorkFlowType in Enum.GetValues(typeof(WorkflowType)))
                {
                    if (configWorkFlowType != WorkflowType.None)
                    {
                        WorkflowConfiguration workflowConfiguration = GetWorkflowConfiguration(configWorkFlowType, widgetConfigs);
                        if (workflowConfiguration != null && workflowConfiguration.WidgetConfigurations != null && workflowConfiguration.WidgetConfigurations.Any())
                        {
                            workflowConfigurations.Add(workflowConfiguration);
                        }
                    }
                }
            }
            return workflowConfigurations;
        }

        /// <summary>
        /// Filters the shared config list to this type before grouping; the returned object is
        /// never null.
        /// </summary>
        public WorkflowConfiguration GetWorkflowConfiguration(WorkflowType workFlowType, List<WidgetConfig> widgetConfigs)
        {
            WorkflowConfiguration workflowConfiguration = new WorkflowConfiguration();
            workflowConfiguration.WorkflowType = workFlowType;
            workflowConfiguration.WidgetConfigurations = GetWidgetConfigurations(widgetConfigs.Where(wc => wc.WorkflowType == workFlowType).ToList());
            return workflowConfiguration;
        }

        /// <summary>
        /// Returns every widget unless the type id is positive, the type exists and its JSON lists
        /// available widgets; then only widgets whose Name is in that list remain.
        /// </summary>
        public List<Widget> GetWidgets(int workFlowTypeId)
        {
            Data.IWorkflowData data = GetWorkflowData();

            List<Widget> widgets = data.GetWidgets();
            if (workFlowTypeId > 0)
            {
                WorkflowTypeDetails workflowTypeDetails = data.GetWorkflowType(workFlowTypeId);
                if (workflowTypeDetails != null)
                {
                    WorkflowTypeAdditionalInfo workflowTypeAdditionalInfo = GetWorkflowTypeAdditionalInfo(workflowTypeDetails.AdditionalInfo);
                    if (workflowTypeAdditionalInfo != null && workflowTypeAdditionalInfo.AvailableWidgets != null && workflowTypeAdditionalInfo.AvailableWidgets.Any())
                    {
                        widgets = widgets.Where(w => workflowTypeAdditionalInfo.AvailableWidgets.Contains(w.Name)).ToList();
                    }
                }
            }
            return widgets;
        }

        /// <summary>
        /// Builds one WidgetConfiguration per distinct WidgetTypeId; configs with type ids 5, 5 and
        /// 9 give two entries, the first holding two items.
        /// </summary>
        private List<WidgetConfiguration> GetWidgetConfigurations(List<WidgetConfig> widgetConfigs)
        {
            List<WidgetConfiguration> configurations = new List<WidgetConfiguration>();
            if (widgetConfigs != null && widgetConfigs.Any())
            {
                var widgetTypeIds = widgetConfigs.Select(wc => wc.WidgetTypeId).Distinct();
                if (widgetTypeIds != null && widgetTypeIds.Any())
                {
                    foreach (int widgetTypeId in widgetTypeIds)
                    {
                        WidgetConfiguration widgetConfig = new WidgetConfiguration();
                        widgetConfig.WidgetTypeId = widgetTypeId;
                        widgetConfig.Configurations = GetConfigurations(widgetTypeId, widgetConfigs);

                        configurations.Add(widgetConfig);
                    }
                }
            }

            return configurations;
        }

        /// <summary>
        /// Rescans the full list for each widget type, copying display and validation fields into a
        /// ConfigurationItem.
        /// </summary>
        private List<ConfigurationItem> GetConfigurations(int widgetTypeId, List<WidgetConfig> widgetConfigs)
        {
            List<ConfigurationItem> configurations = new List<ConfigurationItem>();
            if (widgetConfigs != null && widgetConfigs.Any())
            {
                List<WidgetConfig> filteredWidgetConfigs = widgetConfigs.Where(wc => wc.WidgetTypeId == widgetTypeId).ToList();
                if (filteredWidgetConfigs != null && filteredWidgetConfigs.Any())
                {
                    foreach (WidgetConfig widgetConfig in filteredWidgetConfigs)
                    {
                        ConfigurationItem configurationItem = new ConfigurationItem
                                                                  {
                                                                      Name = widgetConfig.Name,
                                                                      Description = widgetConfig.Description,
                                                                      DefaultValue = widgetConfig.DefaultValue,
                                                                      Length = widgetConfig.Length,
                                                                      ControlType = widgetConfig.ControlType,
                                                                      Sequence = widgetConfig.Sequence,
                                                                      IsMandatory = widgetConfig.IsMandatory,
                                                                      ValidationRegex = widgetConfig.ValidationRegex,
                                                                      ErrorMessage = widgetConfig.ErrorMessage,
                                                                      CustomActions = widgetConfig.CustomActions,
                                                                  };

                        configurationItem.ConfigurationDataType = widgetConfig.ConfigDataType;
                        // Lookup-type items get a LookupList and leave Value unset; all other data
                        // types copy Value directly.
                        if (widgetConfig.ConfigDataType == ConfigDataType.NotationSeparatedValues)
                        {
                            configurationItem.LookupList = ParseNotationSeparateValues(widgetConfig.Value);
                        }
                        else if (widgetConfig.ConfigDataType == ConfigDataType.StoredProcReturnedValues)
                        {
                            configurationItem.LookupList = ParseStoredProcValues(widgetConfig.Value);
                        }
                        else
                        {
                            configurationItem.Value = widgetConfig.Value;
                        }
                        configurations.Add(configurationItem);
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Each pipe-separated entry must contain exactly one '='; "A=3|B|C=1=2" yields only
        /// Description "A" with Id "3", and the other entries are skipped.
        /// </summary>
        private List<LookupItem> ParseNotationSeparateValues(string value)
        {
            List<LookupItem> lookups = new List<LookupItem>();
            if (!string.IsNullOrEmpty(value))
            {
                //Sample values are "Journey North=3|Task West=1";
                string[] values = value.Split('|');
                foreach (string v in values)
                {
                    string[] vs = v.Split('=');
                    if (vs.Length == 2) //a value is saved in text so we need to ignore '=' symbol while using
                    {
                        //Name, Value
                        LookupItem Lookupitem = new LookupItem();
                        Lookupitem.Description = vs[0];
                        Lookupitem.Id = vs[1];
                        lookups.Add(Lookupitem);
                    }
                }
            }
            return lookups;
        }

        /// <summary>
        /// Reads through the Members-prefixed database, which becomes the cached data object
        /// afterwards.
        /// </summary>
        public List<string> GetScreenProfilesWithUserFields()
        {
            Data.IWorkflowData data = GetWorkflowDataWithPrefix(Data.BaseObjects.BaseDataObject.DatabasePrefix.Members);
            return data.GetScreenProfilesWithUserFields();
        }

        /// <summary>
        /// Treats the value as a stored procedure name run against the Members-prefixed database,
        /// and returns its list directly; an empty name returns an empty list.
        /// </summary>
        private List<LookupItem> ParseStoredProcValues(string sp)
        {
            List<LookupItem> lookups = new List<LookupItem>();
            if (!string.IsNullOrEmpty(sp))
            {
                Data.IWorkflowData data = GetWorkflowDataWithPrefix(Data.BaseObjects.BaseDataObject.DatabasePrefix.Members);
                return data.GetWidgetConfigs(sp);
            }
            return lookups;
        }

        /// <summary>
        /// Returns null for an empty string, which GetWidgets treats as no widget restriction.
        /// </summary>
        private WorkflowTypeAdditionalInfo GetWorkflowTypeAdditionalInfo(string jsonAdditionalInfo)
        {
            WorkflowTypeAdditionalInfo workflowTypeAdditionalInfo = null;

            if (!string.IsNullOrEmpty(jsonAdditionalInfo))
            {
                workflowTypeAdditionalInfo = JSONHelper.Deserialize<WorkflowTypeAdditionalInfo>(jsonAdditionalInfo);
            }

            return workflowTypeAdditionalInfo;
        }
    }
}
