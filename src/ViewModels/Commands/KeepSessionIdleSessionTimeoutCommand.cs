/*
 * Answers the idle-session-timeout prompt with keep session: it raises
 * CloseIdleSessionTimeoutDialog and then sends an IdleSessionTimeoutKeepSession event, built by
 * the formatter, through ChauffeurToRenderingEngine.
 */
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using System;

namespace ViewerUI.ViewModels.Commands
{
    public class KeepSessionIdleSessionTimeoutCommand : CommandBase
    {
        public event Action? CloseIdleSessionTimeoutDialog;

        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public KeepSessionIdleSessionTimeoutCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }//try
            catch (Exception ex)
            {
                // Constructor failures are only logged, while Execute uses the crash handler.
                Logger.Fatal("Fatal Error: " + ex.StackTrace?.ToString() + "\nErrorMessage: " + ex.Message);
            }//catch
        }//KeepSessionIdleSessionTimeoutCommand

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                // The dialog is closed first, so it goes away even if building or sending the
                // message throws.
                CloseIdleSessionTimeoutDialog?.Invoke();
                var ProtocolData = CommToRenderingEngineFormatter.FormSendEventProtocol(Services.Communication.Formatter.UIEventsToRenderingEngine.IdleSessionTimeoutKeepSession);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ProtocolData);
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
