/*
 * Sends the SESSION command to the rendering engine, then calls the crash handler with
 * RelaunchNewUI and a null exception, so a normal click also ends in that handler.
 */
using ViewerUI.Services.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class SessionCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public SessionCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }
            catch (System.Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("SessionCommand clicked");
                string OnCommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SESSION);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(OnCommandClickProtocol);

                // Runs only after the send returns without throwing; passing null means no
                // exception object reaches the handler.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, null);
            }
            catch (System.Exception ex)
            {
                // Here Instance is null-checked before use, and the failure is also logged as
                // fatal with its stack trace and message.
                CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);

                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}");
            }
        }
    }
}
