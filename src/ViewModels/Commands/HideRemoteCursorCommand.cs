/*
 * Turns a click into a hide-remote-cursor request for the rendering engine. The formatter builds
 * the protocol string and the chauffeur sends it; any exception goes to the crash handler with the
 * relaunch argument.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class HideRemoteCursorCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public HideRemoteCursorCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Services.Logging.Logger.Info("HideRemoteCursorCommand clicked");
                // The formatter wraps the HIDE_REMOTE_CURSOR code in a command-click message, and
                // it is sent unchanged. No reply is awaited here, so the command finishes when the
                // send call returns.
                String CommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.HIDE_REMOTE_CURSOR);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(CommandClickProtocol);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
