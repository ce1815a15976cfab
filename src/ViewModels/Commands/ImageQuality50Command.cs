/*
 * Requests the IMAGE_QUALITY_50 level from the rendering engine. Execute formats the click
 * protocol for that command and sends it through ChauffeurToRenderingEngine, ignoring its
 * parameter.
 */
using ViewerUI.Services.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class ImageQuality50Command : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        /// <summary>
        /// Only keeps the formatter and sender; any failure goes to the crash handler with
        /// RelaunchNewUI.
        /// </summary>
        public ImageQuality50Command(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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

        /// <summary>
        /// Each click formats and sends the message again, with no licence or permission check;
        /// errors from either step are handed to the crash handler.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("ImageQuality50Command clicked");
                string OnCommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.IMAGE_QUALITY_50);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(OnCommandClickProtocol);
            }
            catch (System.Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
