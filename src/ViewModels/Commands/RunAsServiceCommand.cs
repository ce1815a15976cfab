/*
 * Handles the run-as-service action: each Execute asks the license manager whether the
 * ElevateToAdminMode feature is available, then asks the viewer permissions whether control is
 * held, and only when both pass does it build a RUN_AS_SERVICE packet and send it through the
 * rendering-engine channel. There is no confirmation step, so the packet goes out on the click
 * itself. A failed license check raises a failure notification on the main view model with admin
 * or plan wording, and missing control opens or brings forward a control-restriction dialog.
 * Exceptions are caught in every method and logged as fatal.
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
    public class RunAsServiceCommand : CommandBase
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

        public RunAsServiceCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
        {
            // A failure here is only logged; the catch does not call the crash handler, so the
            // object is still returned to the caller.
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
            }
        }

        /// <summary>
        /// Picks the template by cause: an admin restriction names only the feature and uses the
        /// default hyperlink, while a plan limit also names the current edition and links to the
        /// upgrade page.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ElevateToAdminMode));

                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureNotAvailableMessage, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ElevateToAdminMode), LicenseManager.GetEditionName());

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
        /// Activates the first open control-restriction window if there is one, so repeated clicks
        /// do not stack dialogs; otherwise creates one owned by the main window.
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
                    // Show does not block, so Execute returns while the dialog stays open.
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
                Logger.Instance.LogMessage("RunAsServiceCommand clicked", LogLevel.Info);

                bool isFeatureAvailable = false;
                bool IsFeatureRestrictedByAdmin = false;

                // Fills both flags; the admin flag matters only when the feature is unavailable.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.ElevateToAdminMode, out isFeatureAvailable, out IsFeatureRestrictedByAdmin);

                // The license is checked before control, so a user without the feature never sees
                // the control dialog, whatever their permission.
                if (isFeatureAvailable)
                {

                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        // Sent straight away with no confirmation dialog, unlike the reboot
                        // commands; the wire format is left to the formatter.
                        string PacketToBeSent = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.RUN_AS_SERVICE);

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
