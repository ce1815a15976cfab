/*
 * Sends a remote-audio command click to the rendering engine. The formatter turns the REMOTE_AUDIO
 * code into a protocol string, and the chauffeur sends it. Any exception goes to the crash
 * handler.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class RemoteAudioCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public RemoteAudioCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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
                Services.Logging.Logger.Info("RemoteAudioCommand clicked");
                // Same path as the other command-click commands. Only the COMMAND value differs,
                // and nothing waits for a reply.
                String CommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.REMOTE_AUDIO);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(CommandClickProtocol);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
