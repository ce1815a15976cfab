/*
 * Tells the rendering engine to end the session and then raises NavigateToSessionSummary so
 * listeners can move on. The formatter builds an EndSession event string and
 * ChauffeurToRenderingEngine sends it. Exceptions in Execute go to the crash handler, while
 * constructor exceptions are only logged.
 */
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using System;
using System.Threading.Tasks;

namespace ViewerUI.ViewModels.Commands
{
    public class EndSessionCommand : CommandBase
    {
        #region "Members"

        public event Action? NavigateToSessionSummary;

        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        #endregion "Members"

        #region Constructors

        public EndSessionCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }//try
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace?.ToString() + "\nErrorMessage: " + ex.Message);
            }//catch
        }//EndSessionCommand

        #endregion Constructors

        #region CommandBase Members

        public override async void Execute(object parameter)
        {
            try
            {
                // Task.Delay(0) returns an already completed task, so this await continues at once
                // on the same thread and the method runs synchronously.
                await Task.Delay(0);
                var ProtocolData = CommToRenderingEngineFormatter.FormSendEventProtocol(Services.Communication.Formatter.UIEventsToRenderingEngine.EndSession);
                // The event is sent before navigation, so NavigateToSessionSummary is not raised
                // if building or sending the message throws.
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ProtocolData);
                NavigateToSessionSummary?.Invoke();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
