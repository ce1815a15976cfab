/*
 * Defines two toolbar commands that ask the rendering engine to maximize or minimize the viewer.
 * Each Execute builds the JSON with FormOnCommandClickProtocol and hands it to
 * SendMsgToRenderingEngine. The two classes differ only in the COMMAND value they send. Execute
 * does not await the send, so it returns while the native message is still being delivered on a
 * thread-pool thread.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;

namespace ViewerUI.ViewModels.Commands
{
    public class MaximizeViewerCommand:CommandBase
    {
        /// <summary>
        /// Both collaborators are injected by the constructor and shared with other callers; the
        /// command only reads them.
        /// </summary>
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        public MaximizeViewerCommand( ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter) 
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }
            catch(Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("MaximizeViewerCommand clicked");
                // If the formatter fails, it returns an empty string, and that string is still
                // passed on to the sender.
                var MessageToRenderingEngineString = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.MAXIMIZE_VIEWER);
                // The returned task is not awaited, so exceptions inside the send are handled
                // within SendMsgToRenderingEngine, not by this catch.
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(MessageToRenderingEngineString);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }

    public class MinimizeViewerCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        public MinimizeViewerCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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
                Logger.Info("MinimizeViewerCommand clicked");
                // Same path as the maximize command, but with COMMAND.MINIMIZE_VIEWER as the
                // command value.
                var MessageToRenderingEngineString = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.MINIMIZE_VIEWER);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(MessageToRenderingEngineString);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
