/*
 * Runs a Windows service as two threads: a control thread that polls every two seconds, starts a
 * worker when none runs (after a growing back-off once errors occur) and aborts it when its
 * heartbeat goes stale, and a worker thread that calls ServiceStart and then repeats ServiceMain
 * and each registered task every ServiceMainInterval. The threads coordinate only through volatile
 * flags, an error count and a lock-guarded heartbeat time. OnStop sets the control stop flag,
 * which the control loop forwards to the worker before exiting once the worker is gone.
 * ProcessArgs lets the same executable install, uninstall, query, start, stop, debug or run single
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Meldaren.Common.Logging.Interfaces;
using Meldaren.Common.Logging;
using Meldaren.Common.Logging.Constants;

namespace Meldaren.Common.Service
{
	public abstract class GSServiceBase : System.ServiceProcess.ServiceBase
	{

		#region DLL Methods
		// Methods from external DLLs. This is the API so I can capture the console for
		// nice printing.
		[DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
		private static extern bool AllocConsole();

		/// <summary>
		/// Passing -1 attaches to the console of the parent process, so command-line output appears
		/// in the shell that launched the executable.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
		private static extern bool AttachConsole(int pid);

		[DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
		private static extern bool FreeConsole();
		#endregion

		#region declarations
		/// <summary>
		/// If left null, the first log call assigns a Log4NetLogger, so derived classes may set
		/// their own logger before starting.
		/// </summary>
		public Meldaren.Common.Logging.Interfaces.ILogger LoggingClient { get; set; }

		public string ServiceDescription { get; protected set; }
		public string ServiceDisplayName { get; protected set; }

		private bool _isDelayedStart;

		/// <summary>
		/// Seconds to wait before restarting a failed worker, indexed by the consecutive error
		/// count and clamped to the last entry, so the wait grows from 0 to a ceiling of 900
		/// seconds.
		/// </summary>
		private static readonly int[] WORKER_DELAY_TIMES = { 0, 5, 15, 60, 150, 300, 300, 600, 600, 600, 600, 900 };

		private readonly object m_serviceLocker = new object();						// For occasional locks during start/stop
		private readonly object heartbeatLocker = new object();						// For very frequent locks by Hearbeat, CheckHung
		private volatile bool m_controlRunning = false;								// Control thread running indication
		private volatile bool m_controlStopSignalled = false;								// Stop request from SCM
		/// <summary>
		/// Set at each worker start attempt; SCT_ReadyToStart measures the back-off delay from this
		/// time.
		/// </summary>
		private DateTime m_controlLastStartAttempt = DateTime.MinValue;					// Last worker start time
		private DateTime m_controlTerminalLastRefresh = DateTime.MinValue;				// Last terminal info refresh time
		private volatile bool m_workerRunning = false;								// Worker thread running indication
		private volatile bool m_workerStopSignalled = false;								// Stop request from control
		private volatile bool m_workerPauseSignalled = false;
		private volatile bool m_workerError = false;
		/// <summary>
		/// Written by the control thread (Starting) and by the worker (Started or Paused); IsPaused
		/// and IsStarted read it together with m_workerRunning.
		/// </summary>
		private volatile ServiceState m_workerState = ServiceState.Unknown;							// Last state from worker
		/// <summary>
		/// Raised by SWT_MarkAsError and set back to zero when a worker confirms its start or
		/// leaves its loop on a stop request.
		/// </summary>
		private volatile int m_workerErrorCount = 0;
		/// <summary>
		/// Starts at MinValue so the worker's first check loads configuration at once;
		/// ResetWorkerStateVars does not touch it.
		/// </summary>
		private DateTime m_workerLastForceConfigRead = DateTime.MinValue;				// Last worker save/load configuration
		private DateTime m_heartbeat;
		private TimeSpan m_heartbeatInterval;
		private TimeSpan m_serviceMainInterval;

		private Thread m_serviceControlThread = null;								// Service main thread
		private Thread m_serviceWorkerThread = null;									// Service worker thread
		/// <summary>
		/// ClearTaskList replaces this list with a new one instead of emptying it, so every worker
		/// start begins with no tasks.
		/// </summary>
		private List<GSServiceTask> __tasks;

		/// <summary>
		/// One status record is reused; SetSCMStatus only changes its current state before
		/// reporting it.
		/// </summary>
		private SERVICE_STATUS m_status;
		#endregion

		#region properties
		public bool IsPaused { get { return m_workerRunning && m_workerState == ServiceState.Paused; } }
		public bool IsStarted { get { return m_workerRunning && m_workerState == ServiceState.Started; } }
		public bool IsRunning { get { return m_workerRunning; } }
		/// <summary>
		/// True while the worker thread is marked running but not in the Started state, for example
		/// while it is still Starting or is Paused.
		/// </summary>
		public bool IsBlocking { get { return IsRunning && !IsActive; } }
		public bool IsActive { get { return IsStarted; } }

		public int ServiceMainInterval
		{
			get { return Convert.ToInt32(m_serviceMainInterval.TotalMilliseconds); }
			protected set
			{
				// Clamped to 10 ms through 86,400,000 ms (one day); for example, setting 5 stores
				// 10.
				value = Math.Max(value, 10);
				value = Math.Min(value, 86400000);
				m_serviceMainInterval = TimeSpan.FromMilliseconds(value);
			}
		}
		public TimeSpan ServiceMainIntervalTimeSpan
		{
			get { return m_serviceMainInterval; }
			// The TimeSpan is converted to whole milliseconds and passes through the same clamp as
			// the integer setter.
			set { ServiceMainInterval = Convert.ToInt32(value.TotalMilliseconds); }
		}

		public int MaxHeartBeatInterval
		{
			get { return Convert.ToInt32(m_heartbeatInterval.TotalSeconds); }
			protected set
			{
				// Clamped to 5 through 86,400 seconds; SCT_WorkerHung compares the heartbeat age
				// against this value.
				value = Math.Max(value, 5);
				value = Math.Min(value, 86400);
				m_heartbeatInterval = TimeSpan.FromSeconds(value);
			}
		}


		public TimeSpan MaxHeartBeatIntervalTimeSpan
		{
			get { return m_heartbeatInterval; }
			set { MaxHeartBeatInterval = Convert.ToInt32(value.TotalSeconds); }
		}

		public bool IsDelayedStart
		{
			get { return _isDelayedStart; }
			set { _isDelayedStart = value; }
		}

		#endregion

		#region c'tors and d'tors
		/// <summary>
		/// Defaults to a 120-second hung limit and a 1000 ms loop; the reset calls also create the
		/// empty task list so later code never sees it null.
		/// </summary>
		public GSServiceBase(string serviceName)
		{
			this.ServiceName = serviceName;
			this.ServiceDisplayName = "Meldaren Service";
			this.ServiceDescription = "Meldaren Abstract Service Class";
			EventLog.Log = "Application";
			CanHandlePowerEvent = false;
			CanHandleSessionChangeEvent = false;
			CanPauseAndContinue = true;
			CanShutdown = true;
			CanStop = true;
			m_status = new SERVICE_STATUS();
			MaxHeartBeatInterval = 120;
			ServiceMainInterval = 1000;
			ResetControlStateVars();
			ResetWorkerStateVars();
		}
		/// <summary>
		/// The delayed-start flag is only consulted when installing, where it switches the new
		/// service to delayed auto-start.
		/// </summary>
		public GSServiceBase(string serviceName, bool isDelayedStart)
			: this(serviceName)
		{
			this.IsDelayedStart = isDelayedStart;
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion
		/// <summary>
		/// Returns true when the first argument was handled as a command (or handling threw),
		/// telling the caller not to run as a service; with no arguments or an unknown first
		/// argument it returns false.
		/// </summary>
		public bool ProcessArgs(string[] args)
		{
			string tmpsn = ServiceName;
			string tmpdn = ServiceDisplayName;
			string tmpds = ServiceDescription;
			bool retval = false;
			if (args.Length > 0)
			{
				try
				{
					// Redirect Output to Parent Task
					if (!AttachConsole(-1))
					{
						AllocConsole();
					}
					Console.WriteLine("");
					bool isInstalled;
					string topic;
					switch (args[0].ToLower())
					{
						#region Normal Service Control Execute
						case "debug":
						case "-debug":
						case "--debug":
						case "/debug":
							Console.WriteLine("Debug Mode: " + ServiceDisplayName);
							// Runs the control loop on the calling thread instead of a new one, so
							// this call blocks while the loop runs and the service can be debugged
							// in a console.
							ServiceControlThread();
							retval = true;
							break;
						#endregion

						#region Service Control [install]
						case "install":
						case "-install":
						case "--install":
						case "/install":

							#region Service Control [install topic]
							// A topic lets one executable be installed several times under
							// distinct names: install "north side" becomes "north-side", is cut to
							// eight characters as "north-si", and the service name gets the suffix
							// "-north-si".
							if (args.Length > 1)
							{
								topic = args[1];
								string parms = "";
								// Arguments from the third onward are joined with spaces and only
								// appear in the description.
								for (int p = 2; p < args.Length; p++)
								{
									parms += args[p] + " ";
								}
								parms = parms.Trim();
								topic = topic.Trim().Replace(' ', '-');
								if (topic.Length > 8) topic = topic.Substring(0, 8);

								if (!string.IsNullOrEmpty(topic))
								{
									tmpsn = tmpsn + "-" + topic;
									tmpdn = tmpdn + " [" + topic + "]";
									tmpds = tmpds + " [" + topic + "]";
									if (!string.IsNullOrEmpty(parms))
									{
										tmpds = tmpds + " (" + parms + ")";
									}
								}
							}
							#endregion

							#region Service Control [install default]
							Console.WriteLine("Name = " + tmpsn);
							Console.WriteLine("Display = " + tmpdn);
							Console.WriteLine("Description = " + tmpds);
							Console.WriteLine("Installing " + tmpdn + "...");
							_LogServiceMeldarenLogger("<Config> :: Installing (" + tmpdn + ")");

							// The service is registered to start automatically and to run this
							// same executable, which then starts without arguments as the real
							// service.
							ServiceControlHelper.Install(tmpsn, tmpdn, Application.ExecutablePath, ServiceBootFlag.AutoStart);
							if (IsDelayedStart)
							{
								ServiceControlHelper.SetServiceToDelayStart(tmpsn);
							}
							ServiceControlHelper.SetDescription(tmpsn, tmpds);
							_LogServiceMeldarenLogger("<Config> :: Installed (" + ServiceDisplayName + ")");

							Console.WriteLine("Done");
							retval = true;
							break;
							#endregion
						#endregion

						#region Service Control [uninstall]
						case "uninstall":
						case "-uninstall":
						case "--uninstall":
						case "/uninstall":

							#region Service Control [uninstall topic]
							// The topic is shortened exactly as in install so the computed name
							// matches the one that was registered.
							if (args.Length > 1)
							{
								topic = args[1];
								topic = topic.Trim().Replace(' ', '-');
								if (topic.Length > 8) topic = topic.Substring(0, 8);
								if (!string.IsNullOrEmpty(topic))
								{
									tmpsn = tmpsn + "-" + topic;
									tmpdn = tmpdn + " [" + topic + "]";
								}
							}
							#endregion

							#region Service Control [uninstall default]
							Console.WriteLine("Uninstalling " + tmpdn + "...");
							_LogServiceMeldarenLogger("<Config> :: Uninstalling (" + tmpdn + ")");
							ServiceControlHelper.Uninstall(tmpsn);
							_LogServiceMeldarenLogger("<Config> :: Uninstalled (" + tmpdn + ")");
							Console.WriteLine("Done");
							retval = true;
							break;
							#endregion
						#endregion

						#region Service Control [query]
						case "query":
						case "-query":
						case "--query":
						case "/query":
						case "status":
						case "-status":
						case "--status":
						case "/status":
						case "q":
						case "--q":
						case "-q":
						case "/q":
							// Raw service Status
							Console.WriteLine("============================================");
							Console.WriteLine("Service Status : " + ServiceDisplayName + " (" + ServiceName + ")");
							Console.WriteLine("============================================");
							// Query, start and stop all address ServiceName without any topic
							// suffix.
							isInstalled = ServiceControlHelper.ServiceIsInstalled(ServiceName);
							if (isInstalled)
							{
								Console.WriteLine("Service installed : " + ServiceControlHelper.GetServiceState(ServiceName).ToString());
							}
							else
							{
								Console.WriteLine("Service is not installed");
							}
							Console.WriteLine("--------------------------------------------");
							retval = true;
							break;
						#endregion

						#region Service Control [start]
						case "start":
						case "+":
						case "go":
						case "-go":
						case "-start":
						case "--go":
						case "--start":
						case "/go":
						case "/start":
						case "s":
						case "-s":
						case "--s":
						case "/s":
							isInstalled = ServiceControlHelper.ServiceIsInstalled(ServiceName);
							if (!isInstalled)
							{
								Console.WriteLine("Service [" + ServiceDisplayName + "] is not installed, try using --install option");
								retval = true;
								break;
							}

							#region Service Control [start default]
							Console.WriteLine("Starting " + ServiceDisplayName + "...");
							ServiceControlHelper.StartService(ServiceName, true);
							Console.WriteLine("Done");
							retval = true;
							break;
							#endregion
						#endregion

						#region Service Control [stop]
						case "stop":
						case "-":
						case "end":
						case "-end":
						case "-stop":
						case "--end":
						case "--stop":
						case "/end":
						case "/stop":
						case "e":
						case "/e":
						case "-e":
						case "--e":
						case "x":
						case "/x":
						case "-x":
						case "--x":
							isInstalled = ServiceControlHelper.ServiceIsInstalled(ServiceName);
							if (!isInstalled)
							{
								Console.WriteLine("Service [" + ServiceDisplayName + "] is not installed, try using --install option");
								retval = true;
								break;
							}

							#region Service Control [stop default]
							Console.WriteLine("Stopping " + ServiceDisplayName + "...");
							ServiceControlHelper.StopService(ServiceName, true);
							Console.WriteLine("Done");
							retval = true;
							break;
							#endregion
						#endregion

						#region Service Control [help]
						case "help":
						case "?":
						case "-?":
						case "--?":
						case "/?":
						case "-help":
						case "--help":
						case "/help":
							string exeName = AppDomain.CurrentDomain.FriendlyName;
							Console.WriteLine("USAGE: " + exeName + " <option>");
							Console.WriteLine("");
							Console.WriteLine("Options Supported: [ start | stop | install | uninstall | query | help | task ]");
							Console.WriteLine("");
							Console.WriteLine("Task Support");
							Console.WriteLine("");
							Console.WriteLine("  To see a list of available tasks");
							Console.WriteLine("    " + exeName + " /tasks");
							Console.WriteLine("  To execute a task by name");
							Console.WriteLine("    " + exeName + " /task [taskname]");
							Console.WriteLine("");
							// Any failure while reading the state is ignored so the help text is
							// still printed, for example when the service is not installed.
							try
							{
								Console.WriteLine("RunState = [" + ServiceControlHelper.GetServiceState(ServiceName).ToString() + "]");
							}
							catch
							{
							}
							retval = true;
							break;
						#endregion

						#region Service Control [task]
						case "task":
						case "-task":
						case "/task":
						case "tasks":
						case "-tasks":
						case "/tasks":
							// 0 = "Task"
							// 1 = taskname to fire
							// N = [parameters];

							retval = true;
							// Tasks run inside this process, so a command is refused while an
							// installed copy of the service is in any state other than Stopped; an
							// uninstalled service may always run tasks.
							if (ServiceControlHelper.ServiceIsInstalled(ServiceName) && ServiceControlHelper.GetServiceState(ServiceName) != ServiceState.Stopped)
							{
								Console.WriteLine("Tasks can only be triggered if the service is stopped.");
								break;
							}

							string taskName = "";
							// Without a second argument args[1] throws, the error is ignored and
							// the empty name switches to list-only mode.
							try
							{
								taskName = args[1].Trim().ToLower();
							}
							catch
							{
							}

							bool taskListOnly = string.IsNullOrEmpty(taskName);
							try
							{
								Console.WriteLine("Starting Service (check log for activity)");
								// ServiceStart runs on the calling thread before the task list is
								// read, so tasks it registers through AddTask are the ones listed
								// or run here.
								ServiceStart();
								string taskParams = "";
								if (taskListOnly)
								{
									Console.WriteLine("Available Tasks");
								}
								else
								{
									// Parameters are joined with single spaces: "/task purge 7
									// days" gives the task name "purge" and the parameters "7
									// days".
									for (int i = 2; i < args.Length; i++)
									{
										if (i > 2)
										{
											taskParams += " ";
										}
										taskParams += args[i];
									}
								}

								foreach (GSServiceTask svcTask in __tasks)
								{
									if (taskListOnly)
									{
										Console.WriteLine("  " + svcTask.TaskName.Trim());
										continue;
									}
									// Names are compared trimmed and lower-cased; every task with
									// a matching name is run in list order, each with its own
									// config load and save.
									if (svcTask.TaskName.Trim().ToLower() != taskName) continue;
									Console.WriteLine("Starting Task : " + taskName);
									svcTask.CommandLineParams = taskParams;
									svcTask.IsCommandLineMode = true;
									svcTask.LoadConfig();
									svcTask.Run();
									svcTask.SaveConfig();
									Console.WriteLine("Task Finished : " + taskName);
								}
								// If ServiceStart or a task throws, this call is skipped and the
								// catch below prints the error instead.
								ServiceEnd();
								Console.WriteLine("Service Ended (Press any key)");
							}
							catch (Exception ex)
							{
								Console.WriteLine("FATAL ERROR");
								Console.WriteLine(ex.Message);
								Console.WriteLine(ex.ToString());
							}
							break;
						#endregion
					}
					// Reached only when no exception escapes the switch; on failure the outer
					// catch logs the error and the method returns true.
					FreeConsole();
				}
				catch (Exception ex)
				{
					_LogServiceMeldarenLogger("<Params> :: EXCEPTION [" + ex.Message + "]\n" + ex.ToString(), ex);
					retval = true;
				}
			}
			return retval;
		}

		/// <summary>
		/// Public so long-running ServiceMain or task code can refresh the timestamp and avoid
		/// being judged hung once MaxHeartBeatInterval passes.
		/// </summary>
		public void HeartBeat()
		{
			lock (heartbeatLocker)
			{
				m_heartbeat = DateTime.Now;
			}
		}

		// Methods supplied by derived classes
		protected virtual void ServiceStart() { OpenLogFile(); }
		protected virtual void ServiceEnd() { CloseLogFile(); }
		/// <summary>
		/// Called once per worker loop on the worker thread, before the registered tasks, and
		/// skipped while paused.
		/// </summary>
		protected virtual void ServiceMain() { }
		/// <summary>
		/// Called when the worker starts and then at most every five minutes; its return value is
		/// ignored.
		/// </summary>
		protected virtual bool LoadConfig() { return true; }
		/// <summary>
		/// Called during worker shutdown after every task has saved its configuration.
		/// </summary>
		protected virtual bool SaveConfig() { return true; }

		// Add tasks
		protected void AddTask(GSServiceTask task)
		{
			// Each task gets a back-reference to this service; since the list is replaced before
			// every worker start, tasks added outside ServiceStart are dropped at the next start.
			task.Service = this;
			__tasks.Add(task);
		}
		private void ResetControlStateVars()
		{
			// OnStart and OnStop already hold this lock when they call the reset methods; the lock
			// is reentrant on the same thread, so the nested lock does not block.
			lock (m_serviceLocker)
			{
				m_controlRunning = false;
				m_controlStopSignalled = false;
				m_controlLastStartAttempt = DateTime.MinValue;
			}
		}
		private void ResetWorkerStateVars()
		{
			lock (m_serviceLocker)
			{
				m_workerRunning = false;
				m_workerStopSignalled = false;
				m_workerPauseSignalled = false;
				m_workerState = ServiceState.Unknown;
				ClearTaskList();
			}
		}
		/// <summary>
		/// Worked values: error count 0 gives 0 seconds, 2 gives 15, 5 gives 300, and any count of
		/// 11 or more gives 900.
		/// </summary>
		private int WorkerDelayTime { get { return WORKER_DELAY_TIMES[Math.Min(m_workerErrorCount, WORKER_DELAY_TIMES.Length - 1)]; } }
		#region Helper Methods
		private void LogMessage(string message)
		{
			// The default logger is created on first use, so logging works even when no client was
			// assigned.
			LoggingClient = LoggingClient ?? new Log4NetLogger();
			LoggingClient.LogMessage(message,ErrorLevel.DEBUG);
		}
		private void LogError(string message, Exception exception)
		{
			LoggingClient = LoggingClient ?? new Log4NetLogger();
			LoggingClient.LogException(exception);
		}
		#endregion
		#region Control Thread

		// 
		// This thread is loosely started within OnStart and will forcibly
		// exit after OnStop has confirmed the worker thread has stopped
		// This thread handles 
		// 
		//  1) spinning up a new worker thread when one is detected to be 
		//     missing (Dead,Error,Hung).
		//  2) signalling and killing the worker thread to shutdown
		//  3) protecting the SCM from extended shutdown waits
		//     shutting down the control should be quick, the worker
		//     thread has the responsibility of shutting down cleanly and can take time 
		//     to do so gracefully
		//
		private void ServiceControlThread()
		{
			// Also entered directly by the debug command, where no separate thread exists.
			try
			{
				try
				{
					_LogServiceMeldarenLogger("<Control> :: Started");
					m_controlRunning = true;

					for (; ; )
					{
						// On a stop request the worker is told to stop, and the loop keeps polling
						// every two seconds until the worker has finished its shutdown.
						if (m_controlStopSignalled)
						{
							m_workerStopSignalled = true;
							if (!m_workerRunning) break;
						}
						else
						{
							// -----------------------------------------------
							// SERVICE WORKER THREAD MONITOR AND STARTER (ERROR)
							// -----------------------------------------------
							if (!m_workerRunning && SCT_ReadyToStart())
							{
								// The state is set before SCT_CreateWorker, which blocks this
								// thread for up to three minutes while it waits for the worker to
								// report running.
								m_workerState = ServiceState.Starting;
								SCT_CreateWorker();
							}

							// ------------------------------
							// SERVICE WORKER HEARTBEAT MONITOR (ERROR)
							// ------------------------------
							if (m_workerRunning && SCT_WorkerHung())
							{
								_LogServiceMeldarenLogger("<Control> :: Detected Hung Worker");
								SCT_DestroyWorker();
								SWT_MarkAsError();
							}
						}
						// The two-second poll also bounds how quickly a stop request reaches the
						// worker.
						Thread.Sleep(2000);
					}
					_LogServiceMeldarenLogger("<Control> :: Stopped");
				}
				catch (ThreadAbortException ex)
				{
					_LogServiceMeldarenLogger("<Control> :: Forcibly Closed]", ex);
					_LogServiceMeldarenLogger("<Control> :: Stopped", ex);
				}
				catch (Exception ex)
				{
					_LogServiceMeldarenLogger("<Control> :: EXCEPTION [" + ex.Message + "]\n" + ex.ToString(), ex);
					_LogServiceMeldarenLogger("<Control> :: Stopped", ex);
				}

			}
			finally
			{
				// Runs on every exit, so OnStop's wait ends and no worker thread outlives the
				// control loop.
				m_controlRunning = false;
				SCT_DestroyWorker();
			}
		}

        //* ************************************************************************
        //
        // BEGIN : CONTROL_THREAD Operations and Methods
        //
        // ************************************************************************

        private bool SCT_ReadyToStart()
        {
            // With no recorded error a worker starts at once; otherwise the delay is measured from
            // the last attempt, for example three errors wait 60 seconds after that attempt.
            if (!m_workerError) return true;

            TimeSpan delay = TimeSpan.FromSeconds(WorkerDelayTime);
			return DateTime.Now > m_controlLastStartAttempt + delay;
        }

        // Note: returns true when worker is running
        private bool SCT_CreateWorker()
        {
            _LogServiceMeldarenLogger("<Control> :: Starting Worker");

            // The attempt time is recorded before starting so a start that fails immediately still
            // waits out the back-off.
            m_controlLastStartAttempt = DateTime.Now;
            m_workerRunning = false;
			// A fresh task list is installed before the worker runs; the worker's ServiceStart
			// fills it again.
			ClearTaskList();
            m_serviceWorkerThread = ThreadHelper.CreateThread(ServiceWorkerThread);
            m_serviceWorkerThread.Name = "Service.Worker." + ServiceName;
            m_serviceWorkerThread.IsBackground = true;
            m_serviceWorkerThread.Start();

            // if worker isnt running that means it tried starting and failed
            Thread.Sleep(250);
			DateTime StartVerifyTime = DateTime.Now;
			TimeSpan StartVerifyDelay = DateTime.Now - StartVerifyTime;
            while (!m_workerRunning && StartVerifyDelay < TimeSpan.FromMinutes(3))
            {
                Thread.Sleep(2000);
				_LogServiceMeldarenLogger("<Control> :: Waiting");
				StartVerifyDelay = DateTime.Now - StartVerifyTime;
            }
            Thread.Sleep(100);

            if (!m_workerRunning)
            {
                _LogServiceMeldarenLogger("<Control> :: Start Worker Failed");
                SWT_MarkAsError();
            }
            else
            {
                // The heartbeat is refreshed at once so the hung check measures from this start
                // and not from an older or default timestamp.
                HeartBeat();
            }

            return m_workerRunning;
        }

        private bool SCT_WorkerHung()
        {
			TimeSpan ts;
			lock (heartbeatLocker)
				ts = DateTime.Now.Subtract(m_heartbeat);
			// With the default limit of 120, a last beat 121 seconds ago counts as hung.
			bool IsHung = ts.TotalSeconds > MaxHeartBeatInterval;
			return IsHung;
        }

        private void SCT_DestroyWorker()
        {
            // KillWorker clears the thread reference, so repeated calls after the first do
            // nothing.
            if (null != m_serviceWorkerThread)
            {
				_LogServiceMeldarenLogger("<Control> :: Clearing Worker");
                KillWorker();
                m_workerRunning = false;
            }
        }

		//* ************************************************************************
		//
		// END : CONTROL_THREAD Operations and Methods
		//
		// ************************************************************************
		#endregion
		#region Worker Thread

		// 
		// This thread will do the actually workload of the service
		// The control thread is responsible for monitoring the worker thread
		// The control thread is responsible for shutting the worker thread
		// The control thread is responsible for being responsive to the SCM
		// This thread is not a slave to the control thread
		// If the SCM shuts down gracefully, the control thread will catch the request for shutdown
		// and will use it as a signal to have the worker thread stop
		// if the SCM asks for a shutdown immediately or forcefull, the SCM will kill the process
		// which will cause this thread to stop

		private void ServiceWorkerThread()
		{
			try
			{
				// Set before any other work so the waits in SCT_CreateWorker and OnStart end as
				// soon as the thread runs.
				m_workerRunning = true;
				_LogServiceMeldarenLogger("<Worker> :: Started");

				// An exception from ServiceStart skips the confirmation, lands in a catch below
				// and raises the error count.
				ServiceStart();
				SWT_ConfirmStarted();

				for (; ; )
				{
					// determine when we're ready for the next loop
					DateTime loopNextReady = DateTime.Now + TimeSpan.FromMilliseconds(ServiceMainInterval);

					if (m_workerStopSignalled)
					{
						break;
					}

					SWT_CheckConnection();

					HeartBeat();

					SWT_LazyLoadConfigsAndRefreshTerminalInfo();

					// While paused the loop still heartbeats and checks the connection but skips
					// ServiceMain and the tasks.
					if (!m_workerPauseSignalled)
					{
						m_workerState = ServiceState.Started;
						SWT_RunServiceCode();
						HeartBeat();
					}
					else
					{
						m_workerState = ServiceState.Paused;
						SWT_CheckConnection();
					}

					SWT_WaitUntilReady(loopNextReady);
				}

				// Reached only through the stop request, so a clean stop clears the error state
				// and the next start is not delayed.
				m_workerError = false;
				m_workerErrorCount = 0;
			}
			catch (ThreadAbortException ex)
			{
				_LogServiceMeldarenLogger("<Worker> :: Forcibly Stopped", ex);
				SWT_MarkAsError();
			}
			catch (GSServiceStopException ex)
			{
				_LogServiceMeldarenLogger("<Worker> || StopException = '" + ex.Message + "'", ex);
				SWT_MarkAsError();
				// The short sleep keeps the failed worker alive briefly before the finally block
				// runs its shutdown.
				Thread.Sleep(1000);
			}
			catch (Exception ex)
			{
				_LogServiceMeldarenLogger("<Worker> :: Exception = '" + ex.Message + "'", ex);
				SWT_MarkAsError();
				Thread.Sleep(1000);
			}
			finally
			{
				// Cleanup runs on every exit path, and the running flag is cleared last so the
				// control thread only sees the worker gone after configuration has been saved.
				SWT_SafeServiceShutdown();

				_LogServiceMeldarenLogger("<Worker> :: Stopped");
				m_workerRunning = false;
			}
		}

		private void SWT_CheckConnection()
		{
			// ConnectionKeepAlive in this class returns true, so this check passes as the code
			// stands.
			if (!this.ConnectionKeepAlive()) throw new GSServiceStopException("Connection Keep-Alive Failed");
		}

		private void SWT_ConfirmStarted()
		{
			// The error counters are reset only after the first connection check and configuration
			// load succeed.
			SWT_CheckConnection();
			SWT_LazyLoadConfigsAndRefreshTerminalInfo();

			// reset error values
			m_workerError = false;
			m_workerErrorCount = 0;
		}

		private void SWT_LoadTerminalInfo(bool forceNow)
		{
			TimeSpan refreshRate = TimeSpan.FromSeconds(300);		// 5 min

			// Only the refresh timestamp is updated, when forced or when it is older than 300
			// seconds.
			if (forceNow || (DateTime.Now - m_controlTerminalLastRefresh > refreshRate))
			{
				m_controlTerminalLastRefresh = DateTime.Now;
			}
		}

		private void SWT_LazyLoadConfigsAndRefreshTerminalInfo()
		{
			// The first call loads at once because the timestamp starts at MinValue; since it is
			// not reset, a worker restarted within five minutes of the last load does not reload.
			if (DateTime.Now - m_workerLastForceConfigRead > TimeSpan.FromMinutes(5))
			{
				LoadConfig();

				m_workerLastForceConfigRead = DateTime.Now;
			}
		}

		private void SWT_RunServiceCode()
		{
			this.ServiceMain();
			// Tasks run in list order after ServiceMain; an exception from any of them ends this
			// pass and the worker thread.
			foreach (GSServiceTask task in __tasks)
			{
				task._ProcessTask();
			}
		}

		/// <summary>
		/// Every step has its own try so a failing save cannot prevent ServiceEnd or the list
		/// reset; all errors here are discarded.
		/// </summary>
		private void SWT_SafeServiceShutdown()
		{
			try
			{
				try
				{
					// save all of the configuration for all tasks and the base service
					foreach (GSServiceTask task in __tasks)
					{
						try
						{
							task._SaveAllConfigs();
						}
						#pragma warning disable 168
						catch (Exception ex)
						#pragma warning restore 168
						{
						}
					}
					this.SaveConfig();
				}
				#pragma warning disable 168
				catch (Exception ex)
				#pragma warning restore 168
				{
				}

				// close the service
				try
				{
					ServiceEnd();
				}
				#pragma warning disable 168
				catch (Exception ex)
				#pragma warning restore 168
				{
				}

				// null references
				try
				{
					ClearTaskList();
				}
				#pragma warning disable 168
				catch (Exception ex)
				#pragma warning restore 168
				{
				}
			}
			catch
			{
			}
		}

		private void SWT_WaitUntilReady(DateTime loopNextReady)
		{
			DateTime now = DateTime.Now;
			if (loopNextReady > now)
			{
				// Sleeps only for the positive remainder; if the work overran the target time the
				// next loop starts at once.
				Thread.Sleep(loopNextReady - now);
			}
		}

		private void SWT_MarkAsError()
		{
			m_workerError = true;
			// The count is an index into WORKER_DELAY_TIMES through WorkerDelayTime.
			m_workerErrorCount++;
		}

		//* ************************************************************************
		//
		// END : WORKER_THREAD Operations and Methods
		//
		// ************************************************************************
		#endregion
		#region Control and Worker Thread Killers
		// ************************************************************************
		//
		// BEGIN : KILL_WORKER Operations and Methods
		//
		// ************************************************************************

		private void KillWorker()
		{
			// The thread is aborted and awaited up to 30 seconds; any failure, including a missing
			// thread, is ignored so the method can run when no worker exists.
			try
			{
				ThreadHelper.AbortThread(m_serviceWorkerThread);
				m_serviceWorkerThread.Join(30 * 1000);
				Thread.Sleep(10);
			}
			catch
			{
			}
			try
			{
				m_serviceWorkerThread = null;
			}
			catch
			{
			}
		}

		private void KillControl()
		{
			// Same pattern as KillWorker; OnStart and OnStop call it from the thread that handles
			// the service request.
			try
			{
				ThreadHelper.AbortThread(m_serviceControlThread);
				m_serviceControlThread.Join(30 * 1000);
				Thread.Sleep(10);
			}
			catch
			{
			}
			try
			{

				m_serviceControlThread = null;
			}
			catch
			{
			}
		}

		//* ************************************************************************
		//
		// END : KILL_WORKER Operations and Methods
		//
		// ************************************************************************

		#endregion
		private void ClearTaskList()
		{
			// A new list is assigned instead of clearing the old one, so every earlier
			// registration is dropped.
			__tasks = new List<GSServiceTask>();
		}

		#region OVERRIDES
		protected override void OnStart(string[] args)
		{
			try
			{
				lock (m_serviceLocker)
				{
					// A start is refused when an existing control thread is in any state other
					// than Unstarted or Stopped, such as running or sleeping.
					if (m_serviceControlThread != null &&
						(m_serviceControlThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) == 0)
					{
						_LogServiceMeldarenLogger("##### UNABLE TO START DUE TO INCONSISTANT STATE #####");
						return;
					}

					_LogServiceMeldarenLogger("---------- Starting ----------");
					SetSCMStatus(ServiceState.Starting);

					// Flags are reset and leftover threads killed before the new control thread is
					// created, so stale signals cannot stop it.
					ResetControlStateVars();
					ResetWorkerStateVars();
					KillWorker();
					KillControl();

					m_serviceControlThread = ThreadHelper.CreateThread(ServiceControlThread);
					m_serviceControlThread.Name = "Service.Control." + ServiceName;
					m_serviceControlThread.IsBackground = true;
					m_serviceControlThread.Start();

					DateTime StartVerifyTime = DateTime.Now;
					TimeSpan StartVerifyDelay = DateTime.Now - StartVerifyTime;
					int LoopCount = 0;
					// Polls every 100 ms for up to five minutes; every 50 polls (about five
					// seconds) it logs, updates the elapsed time and asks the service manager for
					// ten more seconds.
					while (!m_workerRunning && StartVerifyDelay < TimeSpan.FromMinutes(5))
					{
						Thread.Sleep(100);
						LoopCount = LoopCount + 1;
						if (LoopCount % 50 == 0)
						{
							_LogServiceMeldarenLogger("-- waiting to start --");
							StartVerifyDelay = DateTime.Now - StartVerifyTime;
							this.RequestAdditionalTime(1000 * 10);
						}
					}
					if (IsRunning)
					{
						_LogServiceMeldarenLogger("========== Started ===========");
						SetSCMStatus(ServiceState.Started);
					}
					else
					{
						// On timeout the service reports stopped and tears down both threads and
						// all flags.
						_LogServiceMeldarenLogger("##### UNABLE TO START IN A TIMELY FASHION #####");
						SetSCMStatus(ServiceState.Stopped);
						KillWorker();
						KillControl();
						ResetWorkerStateVars();
						ResetControlStateVars();
					}
				}
			}
			catch (Exception ex)
			{
				_LogServiceMeldarenLogger("<ServiceOnStart> :: EXCEPTION [" + ex.Message + "]\n" + ex.ToString(), ex);
			}
			// The base handler runs on every path, including a refused or failed start.
			base.OnStart(args);
		}


		protected override void OnStop()
		{
			try
			{
				lock (m_serviceLocker)
				{
					// A stop is refused unless a live control thread is flagged as running.
					if (!m_controlRunning || m_serviceControlThread == null || !m_serviceControlThread.IsAlive)
					{
						_LogServiceMeldarenLogger("##### UNABLE TO STOP DUE TO INCONSISTANT STATE #####");
						return;
					}

					_LogServiceMeldarenLogger("---------- Stopping ----------");
					SetSCMStatus(ServiceState.Stopping);
					// The control loop forwards this flag to the worker and exits once the worker
					// has finished.
					m_controlStopSignalled = true;

					DateTime StopVerifyTime = DateTime.Now;
					TimeSpan StopVerifyDelay = DateTime.Now - StopVerifyTime;
					int LoopCount = 0;
					// Waits up to 30 seconds, asking the service manager for ten more seconds
					// about every five seconds.
					while (m_controlRunning && StopVerifyDelay < TimeSpan.FromSeconds(30))
					{
						Thread.Sleep(100);
						LoopCount = LoopCount + 1;
						if (LoopCount % 50 == 0)
						{
							_LogServiceMeldarenLogger("-- waiting to stop --");
							this.RequestAdditionalTime(1000 * 10);
						}
						StopVerifyDelay = DateTime.Now - StopVerifyTime;
					}
					if (!m_controlRunning)
					{
						_LogServiceMeldarenLogger("========== Stopped ===========");
					}
					else
					{
						_LogServiceMeldarenLogger("##### UNABLE TO STOP IN A TIMELY FASHION #####");
					}
					// Stopped is reported in both cases, then any remaining threads are aborted
					// and all flags reset.
					SetSCMStatus(ServiceState.Stopped);
					
					KillWorker();
					KillControl();
					ResetControlStateVars();
					ResetWorkerStateVars();
				}
				this.ExitCode = 0;
			}
			catch (Exception ex)
			{
				this.ExitCode = 1;
				_LogServiceMeldarenLogger("<ServiceOnStop> :: EXCEPTION [" + ex.Message + "]\n" + ex.ToString(), ex);
			}
			base.OnStop();
		}

		protected override void OnPause()
		{
			_LogServiceMeldarenLogger("<ServiceOnPause>");
			// The worker reads this flag once per loop, so the pause takes effect at the start of
			// its next loop.
			m_workerPauseSignalled = true;
			base.OnPause();
		}
		protected override void OnContinue()
		{
			_LogServiceMeldarenLogger("<ServiceOnContinue>");
			m_workerPauseSignalled = false;
			base.OnContinue();
		}
		protected override void OnShutdown()
		{
			_LogServiceMeldarenLogger("<ServiceOnShutdown>");
			// A system shutdown goes through the same path as a normal stop.
			this.OnStop();
		}
		protected override void OnCustomCommand(int command)
		{
			base.OnCustomCommand(command);
		}

		protected override bool OnPowerEvent(System.ServiceProcess.PowerBroadcastStatus powerStatus)
		{
			return base.OnPowerEvent(powerStatus);
		}

		protected override void OnSessionChange(System.ServiceProcess.SessionChangeDescription changeDescription)
		{
			base.OnSessionChange(changeDescription);
		}
		private void SetSCMStatus(ServiceState state)
		{
			if (m_status != null)
			{
				// Note Accepted Statuses are
				//SERVICE_PAUSED              = $00000007;
				//SERVICE_CONTINUE_PENDING    = $00000006;
				//SERVICE_PAUSE_PENDING       = $00000005;
				//SERVICE_RUNNING             = $00000004;
				//SERVICE_START_PENDING       = $00000002;
				//SERVICE_STOP_PENDING        = $00000003;
				//SERVICE_STOPPED             = $00000001;

				m_status.dwCurrentState = state;

				if (ServiceHandle != IntPtr.Zero) // only if not attached to a console
					ServiceControlHelper.SetServiceState(ServiceHandle, m_status);
			}
		}
        #endregion
		#region Old Meldaren.Common.Service

		/// <summary>
		/// Both identifiers return fixed values in this class.
		/// </summary>
		public Guid ConnectionID { get { return Guid.Empty; } }
		public int TerminalID { get { return 0; } }

		protected void OpenSystemConnection(string terminalType)
		{
			try
			{
				this.UpdateScheduleServices();
			}
			catch (Exception)
			{
				// Wrapping the failure in GSServiceStopException makes the worker end and count an
				// error when this runs on the worker thread.
				throw new GSServiceStopException("OpenSystemConnection failed");
			}
		}

		public void UpdateScheduleServices()
		{
			// Forwards the request to each registered task in list order.
			foreach (GSServiceTask task in __tasks)
			{
				task.UpdateScheduleServices();
			}
		}

		protected bool ConnectionKeepAlive()
		{
			return true;
		}
		
		private void OpenLogFile()
		{
		}

		private void CloseLogFile()
		{
		}

		private void _LogServiceMeldarenLogger(string message)
		{
			// Every log line is prefixed with the service name so several installed instances can
			// be told apart.
			this.LogMessage(" [" + ServiceName + "]: " + message);
		}

		private void _LogServiceMeldarenLogger(string message, Exception ex)
		{
			this.LogError(" [" + ServiceName + "]: " + message, ex);
		}
        #endregion
	}
}
