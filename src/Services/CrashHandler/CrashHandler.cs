/*
 * Provides a process-wide crash handler that turns a failure into one of three messages sent to
 * the rendering engine. CreateInstance stores the single instance in a static field, and that
 * instance subscribes to the RenderingEngineMsgsProcessor to learn the toolbar proxy handle and to
 * detach on request. HandleCrash logs the exception and then, depending on its argument, asks for
 * a relaunch with a crash payload, for the native viewer to close, or for the old UI to start.
 * Each request is built by CommToRenderingEngineFormatter and sent through
 * ChauffeurToRenderingEngine. Nothing is sent while the handle is still zero, and every method
 * catches its own exceptions, so HandleCrash does not throw back into the catch blocks that call
 * it.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.Logging;

namespace ViewerUI.Services.CrashHandler
{
    public class CrashHandler : ICrashHandler
    {
        #region Private Variables

        /// <summary>
        /// Null until CreateInstance runs; each later call replaces the stored instance with a new
        /// one.
        /// </summary>
        private static ICrashHandler _Instance;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        #endregion Private Variables

        #region Public Properties

        public static ICrashHandler Instance => _Instance;

        /// <summary>
        /// Set from outside this class and read only when a relaunch is requested.
        /// </summary>
        public DateTime SharingStartedTime { get; set; }

        #endregion Public Properties

        #region Private Variables

        /// <summary>
        /// Zero means the processor has not yet reported a handle. All three notify methods check
        /// it and only log while it is zero.
        /// </summary>
        private nint ToolbarProxyHandle;

        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// Creates the single instance
        /// </summary>
        public static bool CreateInstance(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // The constructor catches its own exceptions, so an instance is stored and true is
                // returned even when subscribing to the processor failed inside the constructor.
                _Instance = new CrashHandler(ChauffeurToRenderingEngine, RenderingEngineMsgsProcessor);
                if (Instance == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            return false;
        }

        private CrashHandler(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // Set before the subscriptions so that a crash reported before the first handle
                // event is logged instead of sent.
                ToolbarProxyHandle = IntPtr.Zero;
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                CommToRenderingEngineFormatter = new CommToRenderingEngineFormatter();
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // The handle arrives only through this event, and its value decides whether any
                // crash message can be sent.
                this.RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent += new EventHandler<IntPtr>(RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent);
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                KillAllDependentProcesses();
            }
        }

        private void RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent(object? sender, IntPtr ToolbarProxyHandle)
        {
            try
            {
                this.ToolbarProxyHandle = ToolbarProxyHandle;
            }
            catch (Exception ex)
            {
                HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// After detaching, the last handle received stays in place, so HandleCrash can still send
        /// messages with it.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent -= RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Kill dependent processes as per need
        /// </summary>
        /// <param name="ProcessName"></param>
        private void KillDependentProcesses(string ProcessName)
        {
            // GetProcessesByName matches the name without its file extension. Each match is killed
            // and waited for in turn, and an exception on one process, such as access being
            // denied, ends the loop and leaves the rest running.
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(ProcessName);
                if (processes.Length > 0)
                {
                    Logger.Info("Killing " + ProcessName);
                    foreach (var process in processes)
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                    Logger.Info(ProcessName + " killed");
                }
                else
                {
                    Logger.Info(ProcessName + " not detected");
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        private void NotifyCrashToAppRelauncher()
        {
            try
            {
                // The current process id goes into the crash payload together with the sharing
                // start time.
                int ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                if (ToolbarProxyHandle != IntPtr.Zero)
                {
                    // The sharing start time uses a fixed 24-hour pattern in the invariant culture,
                    // e.g. 2:05:09 PM on the 3rd of March becomes "...-03-03 14:05:09";
                    // DateTime.MinValue is sent when SharingStartedTime was never set.
                    string Response = CommToRenderingEngineFormatter.FormCrashDataProtocol(SharingStartedTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), ProcessId);

                    // The crash message has two layers: the crash details are formatted first,
                    // then wrapped as data tagged ViewerUICrash. The close and old-UI requests
                    // instead use FormSendEventProtocol with no payload.
                    string DataToBeSent = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ViewerUICrash, Response);

                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(DataToBeSent);
                }
                else
                {
                    // All three notify methods log the same text here, so the log alone does not
                    // show which request was dropped.
                    Logger.Fatal("UI crashed even before ToolbarProxyHandle was available");
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("NotifyCrashToAppRelauncher failed.\nFatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        private void NotifyCloseNativeViewer()
        {
            try
            {
                if (ToolbarProxyHandle != IntPtr.Zero)
                {
                    string DataToBeSent = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.CloseNativeViewer);

                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(DataToBeSent);
                }
                else
                {
                    Logger.Fatal("UI crashed even before ToolbarProxyHandle was available");
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("NotifyCloseNativeViewer failed.\nFatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        private void NotifyLaunchOldUI()
        {
            try
            {
                if (ToolbarProxyHandle != IntPtr.Zero)
                {
                    string DataToBeSent = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.LaunchOldUI);

                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(DataToBeSent);
                }
                else
                {
                    Logger.Fatal("UI crashed even before ToolbarProxyHandle was available");
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("NotifyLaunchOldUI failed.\nFatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        #endregion Private Methods

        #region Public Methods

        public void HandleCrash(CrashHandlingArgument CrashHandlingArgument, Exception Exception = null)
        {
            try
            {
                // The exception is optional; a null one skips only the log line, and the requested
                // message is still sent.
                if (Exception != null)
                {
                    Logger.Fatal("\nFatal Error " + Exception.StackTrace + "\nError Message: " + Exception.Message);
                }

                switch (CrashHandlingArgument)
                {
                    case CrashHandlingArgument.RelaunchNewUI:
                        NotifyCrashToAppRelauncher();
                        break;

                    case CrashHandlingArgument.CloseNativeViewer:
                        NotifyCloseNativeViewer();
                        break;

                    case CrashHandlingArgument.LaunchOldUI:
                        NotifyLaunchOldUI();
                        break;

                    // An enum value without a case is logged as an error and nothing is sent.
                    default:
                        Logger.Error($"Unhandled Crash Handling Argument received: {CrashHandlingArgument}");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Nothing escapes to the caller, which matters because callers such as the event
                // handlers above invoke this from their own catch blocks.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// Method to kill all dependent external processes
        /// </summary>
        private void KillAllDependentProcesses()
        {
            // Writes a single fatal log line and stops no process itself; the constructor calls it
            // when it fails.
            try
            {
                Logger.Fatal("Killing all dependent processes");
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        #endregion Public Methods
    }
}
