/*
 * Handles the safe-mode reboot action in two stages: Execute checks the PowerOptions license and
 * control permission and then only shows a SafeModeRebootRemoteComputer confirmation dialog, while
 * the SAFE_MODE_REBOOT packet is built and sent from the dialog's confirmed-yes event handler. The
 * dialog in play is kept in the AreYouSure field so the handler can detach itself from it. An
 * already open safe-mode confirmation is reused and activated rather than duplicated. License and
 * permission failures go through the shared notification and control-restriction paths, and every
 * method logs exceptions as fatal and asks the crash handler to relaunch the UI.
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
    public class SafeModeRebootCommand : CommandBase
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
        /// Only UserConfirmedYes is handed to the confirmation dialog, which takes one command.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;
        private readonly CommandBase EndSession;

        /// <summary>
        /// Set by Execute to the confirmation dialog shown or reused; the handler reads it to
        /// unsubscribe, so it is assigned before the dialog is shown.
        /// </summary>
        private AreYouSure AreYouSure;
        public SafeModeRebootCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl, CommandBase UserConfirmedYes, CommandBase EndSession)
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
        /// Names the PowerOptions feature, the same one the normal reboot command reports, so both
        /// commands show identical restriction text.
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
        /// Activates the first open control-restriction window if any; otherwise creates one owned
        /// by the main window and shows it without blocking.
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
                Logger.Instance.LogMessage("SafeModeRebootCommand clicked", LogLevel.Info);

                bool isFeatureAvailable = false;
                bool IsFeatureRestrictedByAdmin = false;

                // Shares the PowerOptions feature with the normal reboot command, so both pass or
                // fail the license check together.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.PowerOptions, out isFeatureAvailable, out IsFeatureRestrictedByAdmin);

                if (isFeatureAvailable)
                {
                        // Passing this check only opens the confirmation dialog; the safe-mode
                        // reboot waits for the user's yes.
                        if (ViewerPermissions.CheckIfControlAvailable())
                        {
                            // Only a SafeModeRebootRemoteComputer confirmation is reused; an open
                            // normal reboot confirmation is passed over and a new dialog is
                            // created beside it.
                            if (Application.Current.Windows.OfType<AreYouSure>().Any())
                            {
                                foreach (var dlgAreYouSure in Application.Current.Windows.OfType<AreYouSure>())
                                {
                                    if (dlgAreYouSure.AreYouSureDialogType == AreYouSureDialogType.SafeModeRebootRemoteComputer)
                                    {
                                        AreYouSure = dlgAreYouSure;
                                        AreYouSure.Activate();
                                        // The reused window gets no second handler from this path,
                                        // so the existing subscriptions stay as they are.
                                        return;
                                    }
                                }
                            }

                            // The dialog type is passed in so its event reports it back, letting
                            // the handler ignore confirmations of other kinds.
                            AreYouSure = new AreYouSure(AreYouSureDialogType.SafeModeRebootRemoteComputer, UserConfirmedYes);
        
                            AreYouSure.Owner = Application.Current.MainWindow;
                            AreYouSure.Show();

                            // Subscribing after Show still catches the answer, since Show returns
                            // at once on the UI thread and the user cannot press Yes before this
                            // method returns.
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
        /// Acts only on a SafeModeRebootRemoteComputer confirmation; any other type leaves the
        /// subscription in place and sends nothing.
        /// </summary>
        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                if (AreYouSureDialogType == AreYouSureDialogType.SafeModeRebootRemoteComputer)
                {
                    // Detaching before sending stops a repeated event from the dialog held in
                    // AreYouSure from sending a second packet, and a failing send is not retried
                    // later.
                    AreYouSure.AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;

                    // SAFE_MODE_REBOOT goes out only from here, after the user has confirmed.
                    string PacketToBeSent = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SAFE_MODE_REBOOT);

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
