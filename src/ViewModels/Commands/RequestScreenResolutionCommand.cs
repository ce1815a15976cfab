/*
 * Sends the command parameter to the rendering engine as a request to change the remote agent's
 * resolution. It is a single step, with no permission or license check first.
 */
#region NameSpaces

using Newtonsoft.Json.Linq;
using Serilog;
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

#endregion NameSpaces

namespace ViewerUI.ViewModels.Commands
{
    public class RequestScreenResolutionCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public RequestScreenResolutionCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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
                Logger.Info("Screen Resolution Change Command clicked");
                // The as operator gives null for a non-string parameter instead of throwing. That
                // value is passed to the formatter as it is.
                string FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ChangeAgentResolution, parameter as string);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
