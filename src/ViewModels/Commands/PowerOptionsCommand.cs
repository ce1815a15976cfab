/*
 * Sends lock, log-off, reboot, safe-mode reboot and shutdown requests for the remote computer, but
 * only after a chain of checks and a user confirmation. Execute first records which confirmation
 * dialog matches the chosen option. It then returns early if the license does not grant the
 * feature, if control is not held, or if the session is not running as a service; each case shows
 * the user a notice or a dialog. Otherwise it opens the matching confirmation dialog, or activates
 * an open one. The dialog's confirmation event passes its dialog type to SendPowerOptionsCommand,
 * which builds the protocol text and sends it through ChauffeurToRenderingEngine.
 */
#region NameSpaces

using Serilog;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Resources;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

#endregion NameSpaces

namespace ViewerUI.ViewModels.Commands
{
    public class PowerOptionsCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly ViewerPermissions ViewerPermissions;

        private readonly LicenseManager LicenseManager;

        private readonly SessionDetails SessionDetails;

        /// <summary>
        /// Given to the ControlRestriction dialog when control is not held; this class never
        /// invokes it itself.
        /// </summary>
        private readonly CommandBase RequestControl;

        /// <summary>
        /// Passed unchanged into each confirmation dialog this command creates.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;

        /// <summary>
        /// The confirmation dialog last found or created by HandleAreYouSureDialog.
        /// </summary>
        private AreYouSure AreYouSure;

        /// <summary>
        /// Written by SetAreYouSureDialogType and read by HandleAreYouSureDialog. Execute must call
        /// these in that order.
        /// </summary>
        private AreYouSureDialogType AreYouSureDialog;

        public PowerOptionsCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, SessionDetails SessionDetails, CommandBase RequestControl, CommandBase UserConfirmedYes)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.SessionDetails = SessionDetails;
                this.RequestControl = RequestControl;
                this.UserConfirmedYes = UserConfirmedYes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Chooses between two failure notices based on why the license check failed. When the
        /// administrator restricted the feature, only the feature name is filled in. Otherwise the
        /// subscription plan is the cause, so the notice also names the edition and offers an
        /// upgrade link.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // The resource string is used as a format pattern, with the feature name as
                    // argument {0}.
                    string Message = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.PowerOptions));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Message);
                }
                else
                {
                    // Here the pattern takes two arguments: the feature name as {0} and the
                    // edition name as {1}.
                    string Message = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.PowerOptions), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Message, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void ShowControlRestrictionDialog()
        {
            try
            {
                // At most one ControlRestriction window is kept: an existing one is activated
                // instead of opening another.
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                else
                {
                    new ControlRestriction(RequestControl)
                    {
                        Owner = Application.Current.MainWindow
                    }.Show();
                }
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
                Logger.Info("PowerOptionCommand clicked");
                // The dialog type is recorded before any check, so the field changes even when a
                // later check stops the command.
                SetAreYouSureDialogType((PowerOptionsCommands)parameter);

                LicenseManager.CheckIfFeatureAvailable(FeaturesList.PowerOptions, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                // When the feature is unavailable, the user is notified and no dialog opens.
                if (!IsFeatureAvailable)
                {
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
                    return;
                }

                // Without control, the user gets a dialog through which control can be requested,
                // instead of the confirmation.
                if (!ViewerPermissions.CheckIfControlAvailable())
                {
                    ShowControlRestrictionDialog();
                    return;
                }

                // Power options also need the session to run as a service. Otherwise the user is
                // told to elevate, with a link to do so.
                if (!SessionDetails.IsAssistRunningAsService)
                {
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["NotifyTo.ElevateToAdminMode"].ToString(), HyperlinkID.ElevateToAdminMode);
                    return;
                }
                // Reached only when all three checks pass. The confirmation dialog is the last
                // step before anything is sent.
                HandleAreYouSureDialog();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                // The handler is removed from the confirmed dialog once the user confirms, so each
                // confirmation sends at most one power command. Another option's dialog may have
                // been opened since, so the sender is used rather than the field.
                ((AreYouSure)sender).AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;
                SendPowerOptionsCommand(AreYouSureDialogType);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Maps each power option to its confirmation dialog type. SendPowerOptionsCommand later
        /// maps that type back to a protocol token, so the two switches must stay in step.
        /// </summary>
        private void SetAreYouSureDialogType(PowerOptionsCommands PowerOptionsCommand)
        {
            try
            {
                switch (PowerOptionsCommand)
                {
                    case PowerOptionsCommands.LockScreen:
                        AreYouSureDialog = AreYouSureDialogType.LockRemoteComputer;
                        break;

                    case PowerOptionsCommands.LogOff:
                        AreYouSureDialog = AreYouSureDialogType.LogOffRemoteComputer;
                        break;

                    case PowerOptionsCommands.Reboot:
                        AreYouSureDialog = AreYouSureDialogType.RebootRemoteComputer;
                        break;

                    case PowerOptionsCommands.SafeReboot:
                        AreYouSureDialog = AreYouSureDialogType.SafeModeRebootRemoteComputer;
                        break;

                    case PowerOptionsCommands.ShutDown:
                        AreYouSureDialog = AreYouSureDialogType.ShutdownRemoteComputer;
                        break;

                    default:
                        Logger.Error($"Unhandled Power Option {PowerOptionsCommand}");
                        // The default type has no case in SendPowerOptionsCommand, so confirming
                        // it only logs an error there.
                        AreYouSureDialog = AreYouSureDialogType.DefaultAreYouSureDialog;
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void HandleAreYouSureDialog()
        {
            try
            {
                // A dialog of the same type that is already open is brought forward. Dialogs for
                // different options can be open together.
                AreYouSure = Application.Current.Windows.OfType<AreYouSure>().FirstOrDefault(Dialog => Dialog.AreYouSureDialogType == AreYouSureDialog);
                if (AreYouSure != null)
                {
                    AreYouSure.Activate();
                    return;
                }

                AreYouSure = new AreYouSure(AreYouSureDialog, UserConfirmedYes);
                AreYouSure.Owner = Application.Current.MainWindow;
                AreYouSure.Show();
                // Only a newly created dialog is subscribed, so activating an open one does not
                // add a second handler.
                AreYouSure.AreYouSureUserConfirmedYes += AreYouSure_AreYouSureUserConfirmedYes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Builds the protocol message for a confirmed dialog type and sends it. Lock, log-off and
        /// shutdown use the PowerOptions event with a single token. Both reboots use
        /// ForwardProtocol with the reboot request token, a space, then the mode token. For
        /// example, SafeModeRebootRemoteComputer yields PO_Reboot_Request + " " + PO_Safe_Reboot.
        /// </summary>
        private void SendPowerOptionsCommand(AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                string FormedProtocol = string.Empty;

                switch (AreYouSureDialogType)
                {
                    case AreYouSureDialogType.LockRemoteComputer:
                        FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.PowerOptions, ProtocolDefinitions.PO_LockScreen);
                        break;

                    case AreYouSureDialogType.LogOffRemoteComputer:
                        FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.PowerOptions, ProtocolDefinitions.PO_LogOff);
                        break;

                    case AreYouSureDialogType.RebootRemoteComputer:
                        FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ForwardProtocol, ProtocolDefinitions.PO_Reboot_Request + " " + ProtocolDefinitions.PO_Normal_Reboot);
                        break;

                    case AreYouSureDialogType.SafeModeRebootRemoteComputer:
                        FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ForwardProtocol, ProtocolDefinitions.PO_Reboot_Request + " " + ProtocolDefinitions.PO_Safe_Reboot);
                        break;

                    case AreYouSureDialogType.ShutdownRemoteComputer:
                        FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.PowerOptions, ProtocolDefinitions.PO_ShutDown);
                        break;

                    default:
                        Logger.Error("Unhandled Power Option");
                        // This returns before the send, so an unknown type never sends the empty
                        // protocol string.
                        return;
                }
                // Reached only when a case assigned FormedProtocol.
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
