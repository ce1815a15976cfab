using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Services;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Helpers
{
    /// <summary>
    /// Spawns the RenderingEngine.exe. 
    /// SpawnProcess() will spawn a new RenderingEngine. (Use this method only for initial spawn)
    /// </summary>
    public class RenderingEngineProcessHelper
    {
        private Process RenderingEngineProcess;
        /// <summary>
        /// Raised only when the handle actually changes; assigning the same value again does
        /// nothing.
        /// </summary>
        public event EventHandler<IntPtr> RenderingEngineHandleUpdatedEvent;
        private readonly SessionDetails SessionDetails;
        private IntPtr _RenderingEngineHandle;
        public IntPtr RenderingEngineHandle
        {
            get { return _RenderingEngineHandle; }
            set
            {
                if (_RenderingEngineHandle != value)
                {
                    _RenderingEngineHandle = value;
                    RenderingEngineHandleUpdatedEvent?.Invoke(this, value);
                }
            }
        }

        public RenderingEngineProcessHelper(SessionDetails SessionDetails)
        {
            try
            {
                this.SessionDetails = SessionDetails;
            } catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public async Task SpawnProcess()
        {
            try
            {
                // The engine binary is expected next to this application's base directory; the
                // session's command-line arguments configure it.
                var processInfo = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "NativeViewer.exe");
                processInfo.Arguments = SessionDetails.GetCommandLineArgs();
                processInfo.UseShellExecute = false;
                // No shell and no console window; the engine's own main window is found by polling
                // below.
                processInfo.CreateNoWindow = true;
                this.RenderingEngineProcess = Process.Start(processInfo);
                await RetrieveMainHandle();
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public async Task<bool> RetrieveMainHandle()
        {
            try
            {
                // Yields nothing, so the waiting below runs on the caller's thread before the
                // first await returns.
                await Task.Delay(0); //This is a placeholder to make this a valid async Task method
                // WaitForInputIdle needs the process to have a message loop; if it exits or has
                // none, an exception goes to the crash handler.
                RenderingEngineProcess.WaitForInputIdle();
                // Polls every 5 ms with no timeout, so this blocks until the engine shows a main
                // window. An engine that exits first never will, and goes to the crash handler
                // like a failed wait above.
                while (RenderingEngineProcess.MainWindowHandle == IntPtr.Zero)
                {
                    if (RenderingEngineProcess.HasExited)
                        throw new InvalidOperationException("RE process exited before showing its main window");
                    System.Threading.Thread.Yield();
                    System.Threading.Thread.Sleep(5);
                }
                // Assigning through the property raises RenderingEngineHandleUpdatedEvent when the
                // handle differs from the last one.
                RenderingEngineHandle = RenderingEngineProcess.MainWindowHandle;
                Logger.Info("RE process obtained");
                return true;
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
                return false;
            }
        }
    }
}
