/*
 * Handles the remote reboot action in two stages: Execute checks the PowerOptions license and
 * control permission and then only shows a RebootRemoteComputer confirmation dialog, while the
 * NORMAL_REBOOT packet is built and sent from the dialog's confirmed-yes event handler. The dialog
 * in play is kept in the AreYouSure field so the handler can detach itself from that same dialog.
 * An already open reboot confirmation is reused and activated instead of opening a second one.
 * License and permission failures go through the same notification and control-restriction paths
 * as the lock command, and every method logs exceptions as fatal and asks the crash handler to
 * relaunch the UI.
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
    public class RebootCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Handed to the control-restriction dialog so the user can ask for control from there.
        /// </summary>
        private readonly CommandBase RequestControl;
        /// <summary>
        /// UserConfirmedYes is passed through to the confirmation dialog, which takes one command;
        /// this class calls neither of them.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;
        private readonly CommandBase EndSession;

        /// <summary>
        /// Set by Execute to whichever confirmation dialog was shown or reused; the handler reads
        /// it to unsubscribe, so it is assigned before the dialog is shown.
        /// </summary>
        private AreYouSure AreYouSure;
        public RebootCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl, CommandBase UserConfirmedYes, CommandBase EndSession)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.RequestControl = RequestControl;
                this.UserConfirmedYes = UserConfirmedYes;
                this.EndSession = EndSession;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        /// <summary>
        /// Uses the PowerOptions feature name in both wordings; an admin restriction gets the
        /// default hyperlink, a plan limit also names the current edition and links to the upgrade
        /// page.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.PowerOptions));

                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureNotAvailableMessage, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string FeatureNotAvailableMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.PowerOptions), LicenseManager.GetEditionName());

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
        /// Activates the first open control-restriction window if there is one; otherwise creates
        /// one owned by the main window and shows it without blocking.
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
                Logger.Instance.LogMessage("RebootCommand clicked", LogLevel.Info);

                bool isFeatureAvailable = false;
                bool IsFeatureRestrictedByAdmin = false;

                // Fills both flags; the admin flag is read only on the unavailable branch to pick
                // the wording.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.PowerOptions, out isFeatureAvailable, out IsFeatureRestrictedByAdmin);

                if (isFeatureAvailable)
                {
                    // Nothing is sent on this path: a successful check only leads to the
                    // confirmation dialog, and the reboot itself waits for the user's yes.
                    if (ViewerPermissions.CheckIfControlAvailable())
                        {
                            // Only a confirmation of the RebootRemoteComputer type is reused;
                            // other open AreYouSure windows, such as the safe-mode one, are passed
                            // over and a new dialog is still created.
                            if (Application.Current.Windows.OfType<AreYouSure>().Any())
                            {
                                foreach (var dlgAreYouSure in Application.Current.Windows.OfType<AreYouSure>())
                                {
                                    if (dlgAreYouSure.AreYouSureDialogType == AreYouSureDialogType.RebootRemoteComputer)
                                    {
                                        AreYouSure = dlgAreYouSure;
                                        AreYouSure.Activate();
                                        // Returning here attaches no second handler to the reused
                                        // window, so this path does not add a subscription.
                                        return;
                                    }
                                }
                            }

                            // The dialog type is passed in so the dialog can report it back with
                            // its event, which lets the handler tell a reboot confirmation apart
                            // from other kinds.
                            AreYouSure = new AreYouSure(AreYouSureDialogType.RebootRemoteComputer, UserConfirmedYes);
                            AreYouSure.Owner = Application.Current.MainWindow;
                            AreYouSure.Show();

                            // Subscribing after Show still catches the answer, because Show
                            // returns at once on the UI thread and the user cannot press Yes until
                            // this method has returned.
                            AreYouSure.AreYouSureUserConfirmedYes += AreYouSure_AreYouSureUserConfirmedYes;

                            return;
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

        /// <summary>
        /// Acts only on a RebootRemoteComputer confirmation; other types are ignored and leave the
        /// subscription in place.
        /// </summary>
        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                if (AreYouSureDialogType == AreYouSureDialogType.RebootRemoteComputer)
                {
                    // Detaching before sending means a repeated event from the dialog held in
                    // AreYouSure cannot send a second reboot packet, and a failing send is not
                    // retried on a later event.
                    AreYouSure.AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;

                    // The packet carries NORMAL_REBOOT and goes out only from here, after the
                    // user's confirmation.
                    string PacketToBeSent = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.NORMAL_REBOOT);

                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(PacketToBeSent);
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
