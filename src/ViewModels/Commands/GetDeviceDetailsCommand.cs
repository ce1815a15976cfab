using System;
using System.Threading.Tasks;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    /// <summary>
    /// Requests device details from the rendering engine until IsDetailsUpdated is set elsewhere.
    /// </summary>
    public class GetDeviceDetailsCommand : CommandBase
    {
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        /// <summary>
        /// Stays false until outside code marks the details as received; while false, each Execute
        /// sends a new request.
        /// </summary>
        public bool IsDetailsUpdated { get; set; }

        public GetDeviceDetailsCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                IsDetailsUpdated = false;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// async void, so exceptions are caught inside; callers cannot await this method.
        /// </summary>
        public override async void Execute(object parameter)
        {
            try
            {
                // adding the below single line of code to make this method async, because this command is fired when the UI is opened and on launching it will try to load the device details tab, however the command messge is triggered before the UI is fully launched
                await Task.Delay(0);
                if (!IsDetailsUpdated)
                {
                    string ProtocolMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(Services.Communication.Formatter.UIEventsToRenderingEngine.GetDeviceDetails);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ProtocolMsg);
                    Services.Logging.Logger.Info("Request Device Details Protocol is triggered");

                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
