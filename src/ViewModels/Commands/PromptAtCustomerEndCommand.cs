/*
 * Sends the PromptEnterAdminCredentialsAtAgentEnd event to the rendering engine and then signals
 * its dialog to close, but only when the viewer has control. Otherwise it shows or focuses one
 * ControlRestriction window. Any exception goes to the crash handler with RelaunchNewUI.
 */
using System;
using System.Linq;
using ViewerUI.Models;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Dialogs;

namespace ViewerUI.ViewModels.Commands
{
    public class PromptAtCustomerEndCommand : CommandBase
    {
        /// <summary>
        /// Raised only after the message is sent; it is not raised when control is unavailable, so
        /// the caller's dialog stays open in that case.
        /// </summary>
        public event Action CloseDialog;
        readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        readonly ViewerPermissions ViewerPermissions;
        /// <summary>
        /// Only forwarded to the ControlRestriction window, never executed here.
        /// </summary>
        readonly CommandBase RequestControl;

        public PromptAtCustomerEndCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter,
            ViewerPermissions ViewerPermissions, CommandBase RequestControl)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.RequestControl = RequestControl;
            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void ShowControlRestrictionDialog()
        {
            try
            {
                // Activates the first existing ControlRestriction window rather than opening
                // another one.
                if (App.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    App.Current.Windows.OfType<ControlRestriction>().First().Activate();
                }
                else
                {
                    new ControlRestriction(RequestControl) { Owner = App.Current.MainWindow }.Show();
                }

            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Synchronous, unlike the credential-manager command: there is no HTTP call, just one
        /// message to the rendering engine.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                Services.Logging.Logger.Info("Prompt request credentials at customer end clicked");
                if (ViewerPermissions.CheckIfControlAvailable())
                {
                    // The formatter turns the UI event into a command string, and that string is
                    // what the chauffeur is given.
                    string Command = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.PromptEnterAdminCredentialsAtAgentEnd);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(Command);
                    // Closing comes after sending, so if the send throws, the catch runs and
                    // CloseDialog is skipped.
                    CloseDialog?.Invoke();
                }
                else
                {
                    ShowControlRestrictionDialog();
                }
            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
