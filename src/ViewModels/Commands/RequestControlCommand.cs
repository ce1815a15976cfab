/*
 * Asks the rendering engine for remote control by sending a REQUEST_CONTROL command click. It then
 * raises an event so a listener can close the control-restriction dialog. The sending and the
 * event both run inside one try block.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{ 
    public class RequestControlCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        /// <summary>
        /// Raised after the request is sent, so the dialog is only told to close once the message
        /// has gone out.
        /// </summary>
        public event Action CloseControlRestrictionDialog;

        public RequestControlCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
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
                Services.Logging.Logger.Info("RequestControlCommand clicked");
                String CommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.REQUEST_CONTROL);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(CommandClickProtocol);
                // If formatting or sending throws, control jumps to the catch, and this event is
                // not raised.
                CloseControlRestrictionDialog?.Invoke();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
