/*
 * Receives messages from the rendering engine over an XDMessaging channel whose name includes the
 * session ID, and forwards each message's raw text to the callback passed to the constructor. The
 * ProcessMessages flag gates delivery. DestroyListener releases the listener handle and clears
 * that flag, so any message still delivered afterwards is dropped.
 */
using System;
using XDMessaging;
using Serilog;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;

namespace ViewerUI.Services.Communication
{
    public class RenderingEngineListener
    {

        private bool ProcessMessages { get; set;}

        /// <summary>
        /// Starts out holding the constructor's callback; more handlers can be added with +=, and
        /// each of them receives the raw message string.
        /// </summary>
        public event Action<string> HandleParsedMessageFromRenderingEngine;

        private readonly string MsgReceiveChannelName;

        private readonly XDListener Listener;

        public RenderingEngineListener(string SessionID, Action<string> HandleParsedMessageFromRenderingEngine)
        {
            try
            {
                ProcessMessages = true;

                Listener = new XDListener();
                // The engine must send on a name built from the same session ID, or the channel
                // check in HandleMessageReceived never matches.
                MsgReceiveChannelName = $"EvdezaAssist.NativeViewer.{SessionID}";

                Listener.RegisterChannel(MsgReceiveChannelName);
                Listener.MessageReceived += HandleMessageReceived;

                this.HandleParsedMessageFromRenderingEngine = HandleParsedMessageFromRenderingEngine;
                Logger.Info("RenderingEngineListener initiated successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void HandleMessageReceived(object sender, XDMessageEventArgs e)
        {
            try
            {
                if (ProcessMessages)
                {
                    // Messages arriving on any other channel are ignored.
                    if (e.DataGram.Channel == MsgReceiveChannelName)
                    {
                        HandleParsedMessageFromRenderingEngine?.Invoke(e.DataGram.Message);
                    }
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        public void DestroyListener()
        {
            try
            {
                Listener.DestroyHandle();
                // Cleared so that HandleMessageReceived drops anything still delivered after the
                // handle is destroyed.
                ProcessMessages = false;
                Logger.Info("Rendering engine listener destroyed. No more messages will be received from Rendering engine");
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }
    }
}
