/*
 * Tells the rendering engine that a viewer size change has ended when the toolbar is shown,
 * sending a ViewerSizeChangeEnded event protocol after a short delay.
 */
using System.Threading.Tasks;
using ViewerUI.Services.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class ShowToolbarCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public ShowToolbarCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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

        public async override void Execute(object parameter)
        {
            try
            {
                Logger.Info("ShowToolbar clicked");

                // The 200 ms await returns control to the caller at once; under WPF's UI context
                // the send then runs on the UI thread after the delay. Exceptions are caught here
                // because an async void method has no task to carry them.
                await Task.Delay(200);
                string OnCommandClickProtocol = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(OnCommandClickProtocol);
            }
            catch (System.Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
