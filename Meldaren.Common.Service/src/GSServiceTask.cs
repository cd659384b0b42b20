using System;

namespace Meldaren.Common.Service
{
    /// <summary>
    /// A named unit of work of a GSServiceBase service. Added with AddTask in ServiceStart, it runs on the
    /// worker thread after each ServiceMain pass, or once by name from the command line ("/task name").
    /// </summary>
    public abstract class GSServiceTask
    {
        private bool m_configLoaded = false;

        protected GSServiceTask(string taskName)
        {
            TaskName = taskName;
        }

        public GSServiceBase Service { get; internal set; }
        public string TaskName { get; private set; }

        /// <summary>
        /// The command-line words after the task name, joined by spaces; empty when run by the service.
        /// </summary>
        public string CommandLineParams { get; set; }
        public bool IsCommandLineMode { get; set; }

        public abstract void Run();
        public virtual bool LoadConfig() { return true; }
        public virtual bool SaveConfig() { return true; }
        public virtual void UpdateScheduleServices() { }

        // Worker pass: the configuration is loaded until a load succeeds, then the task runs.
        internal void _ProcessTask()
        {
            if (!m_configLoaded)
            {
                m_configLoaded = LoadConfig();
            }
            Run();
        }

        internal void _SaveAllConfigs()
        {
            SaveConfig();
        }
    }
}
