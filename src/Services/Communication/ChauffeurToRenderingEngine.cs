/*
 * Sends UI messages to the rendering engine as native window messages, addressed to a window
 * handle that the message processor reports while the program runs. The constructor subscribes to
 * two processor events: the handle-updated event stores the latest handle, and the unsubscribe-all
 * event detaches both handlers. SendMsgToRenderingEngine wraps the text in a DataGram and passes
 * the pointer from ToStruct as LParam. The send runs on a thread-pool thread with a one-second
 * timeout. Until a handle has arrived, each send only logs errors.
 */
using System;
using System.Threading.Tasks;
using ViewerUI.Native;
using ViewerUI.Services.Logging;
using ViewerUI.Models.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;

namespace ViewerUI.Services.Communication
{
    public sealed class ChauffeurToRenderingEngine
    {
        /// <summary>
        /// Kept so that the unsubscribe handler detaches from the same processor instance it
        /// subscribed to.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        /// <summary>
        /// Zero means no handle has been received yet, and SendMsgToRenderingEngine checks for it
        /// before sending.
        /// </summary>
        IntPtr ToolbarProxyHandle = IntPtr.Zero;

        public ChauffeurToRenderingEngine(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                this.RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent += RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// Each update overwrites the stored handle, so later sends go to the newest handle.
        /// </summary>
        private void RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent(object sender, IntPtr ToolbarProxyHandle)
        {
            try
            {
                this.ToolbarProxyHandle = ToolbarProxyHandle;
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// The handler also removes its own subscription, so after one call neither handler is
        /// still attached to the processor.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent -= RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        public async Task SendMsgToRenderingEngine(string Message)
        {
            // Runs on the thread pool because SendMessageTimeout blocks its caller for up to the
            // timeout when the target window is busy.
            await Task.Run(() =>
            {
                try
                {
                    // The using block disposes the DataGram only after the synchronous send
                    // returns, so the LParam pointer stays valid for the whole call.
                    using (DataGram DataGram = new DataGram(Message))
                    {
                        IntPtr LParam = DataGram.ToStruct();

                        // Stays 0 when no handle is set, so in that case the failure branch below
                        // logs as well.
                        int msRet = 0;

                        if (ToolbarProxyHandle != IntPtr.Zero)
                        {
                            // With SMTO_ABORTIFHUNG and 1000 ms, the call returns at once if the
                            // target window is hung and otherwise waits at most one second; a
                            // return of 0 means failure or timeout.
                            msRet = NativeMethods.SendMessageTimeout(
                                ToolbarProxyHandle,
                                74,
                                IntPtr.Zero, /*WParam is Not Used*/
                                LParam,
                                NativeMethods.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG,
                                1000,
                                out IntPtr out_result
                            );
                        }
                        else { Logger.Error("ToolbarProxyHandle not available"); }

                        if (msRet == 0)
                        {
                            int Error = NativeMethods.GetLastError();
                            Logger.Error($"Could not send {Message} to Rendering Engine. Reason: {Error}");
                        }
                    }
                }
                catch (Exception Ex)
                {
                    CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                    Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
                }
            });
        }
    }
}
