/*
 * Handles the remote lock action: each Execute asks the license manager whether Ctrl+Alt+Del
 * support is available, then asks the viewer permissions whether control is held, and only when
 * both pass does it build a LOCK_COMPUTER packet and send it through the rendering-engine channel.
 * A failed license check raises a failure notification on the main view model, worded for either
 * an admin restriction or a plan limit. Missing control opens or brings forward a
 * control-restriction dialog that carries the request-control command. Every method catches
 * exceptions, logs them as fatal and asks the crash handler to relaunch the UI.
 */
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    /// <summary>
    /// Holds no state beyond its readonly collaborators, so every click repeats the license and
    /// permission checks and a change in either takes effect on the next click.
    /// </summary>
    public class LockComputerCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Passed to the control-restriction dialog so the user can ask for control from there;
        /// this class never executes it.
        /// </summary>
        private readonly CommandBase RequestControl;
        public LockComputerCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
        {
            // A failure while storing the collaborators is logged and turned into a UI relaunch
            // instead of reaching the code that builds the command.
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.RequestControl = RequestControl;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        /// <summary>
        /// Chooses the message by cause: an admin restriction fills the admin template with the
        /// feature name alone and links to the default hyperlink, while a plan limit fills the
        /// subscription template with the feature name and the current edition name and links to
        /// the upgrade page.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.CtrlAltDelSupport));

                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureNotAvailableMessage, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.CtrlAltDelSupport), LicenseManager.GetEditionName());

                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureNotAvailableMessage, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        /// <summary>
        /// Reuses an existing control-restriction window anywhere in the application rather than
        /// stacking a second one; only when none is open is a new one created and owned by the main
        /// window.
        /// </summary>
        private void ShowControlRestrictionDialog()
        {
            try
            {
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                }
                else
                {
                    ControlRestriction dlgControlRestriction = new ControlRestriction(RequestControl) { Owner = Application.Current.MainWindow };
                    // Show returns at once, so Execute finishes without waiting for the user to
                    // act in the dialog.
                    dlgControlRestriction.Show();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }
        public override void Execute(object parameter)
        {
            try
            {
                Logger.Instance.LogMessage("LockComputerCommand clicked", LogLevel.Info);

                bool isFeatureAvailable = false;
                bool IsFeatureRestrictedByAdmin = false;

                // Fills both flags; the admin flag is read only when the feature turns out to be
                // unavailable, to pick the wording of the notice.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.CtrlAltDelSupport, out isFeatureAvailable, out IsFeatureRestrictedByAdmin);

                // The license check comes first, so a user who lacks the feature sees the admin or
                // plan message even when control is also missing, and is never offered the control
                // dialog.
                if (isFeatureAvailable)
                {
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        // The packet is rebuilt on every click from the LOCK_COMPUTER command; its
                        // wire format is left to the formatter.
                        string PacketToBeSent = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.LOCK_COMPUTER);

                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(PacketToBeSent);
                    }
                    else
                    {
                        ShowControlRestrictionDialog();
                    }
                }
                else
                {
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

    }
}
