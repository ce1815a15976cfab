/*
 * Asks the rendering engine to share the local screen, but only after a license check, a control
 * check and an explicit user confirmation. Execute returns early with a notification if
 * FeaturesList.SwapScreen is unavailable, or with a ControlRestriction dialog if control is not
 * held. Otherwise it shows or refocuses an AreYouSure dialog of type ShareMyScreen. The protocol
 * message is sent later, from the dialog's AreYouSureUserConfirmedYes event, not from Execute
 * itself. The AreYouSure field holds the dialog last found or created and is shared between the
 * dialog helpers and that event handler.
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
    public class ShareMyScreenCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;
        /// <summary>
        /// Passed into each AreYouSure dialog this class creates; it is not executed directly here.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;

        /// <summary>
        /// Mutable, unlike the other fields: set whenever a dialog is found or created, and read by
        /// the confirmation handler to detach itself.
        /// </summary>
        private AreYouSure AreYouSure;

        /// <summary>
        /// The constructor only stores its arguments; no dialog is created and no license or
        /// control check happens until Execute.
        /// </summary>
        public ShareMyScreenCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
                                  CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl, CommandBase UserConfirmedYes)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.RequestControl = RequestControl;
                this.UserConfirmedYes = UserConfirmedYes;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The admin case gets the admin-restriction template with the SwapScreen feature name and
        /// the default hyperlink; the subscription case adds the edition name as a second format
        /// argument and links to an upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.SwapScreen));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionMsg, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string EditionRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.SwapScreen), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, EditionRestrictionMsg, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Focuses an already open ControlRestriction window if there is one; otherwise it creates
        /// a modeless one owned by the main window and passing RequestControl.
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
                    ControlRestriction ControlRestriction = new ControlRestriction(RequestControl);
                    ControlRestriction.Owner = Application.Current.MainWindow;
                    ControlRestriction.Show();
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("ShareMyScreenCommand clicked");

                // Both flags are declared inline as out variables and are always assigned by the
                // callee; the admin flag only matters on the unavailable path.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.SwapScreen, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);

                // The early returns keep the order strict: license, then control, then
                // confirmation, so no confirmation dialog appears unless both checks pass.
                if (!IsFeatureAvailable)
                {
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
                    return;
                }

                if (!ViewerPermissions.CheckIfControlAvailable())
                {
                    ShowControlRestrictionDialog();
                    return;
                }

                // Execute ends here without sending anything; the send waits for the user to
                // confirm in the dialog.
                HandleAreYouSureDialog();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Prevents duplicate ShareMyScreen confirmation dialogs: a match found among open windows
        /// is activated and stored, and only when none is found is a new one created. The event
        /// handler is not attached again on the reuse path, so only the subscription made at
        /// creation stays active.
        /// </summary>
        private void HandleAreYouSureDialog()
        {
            try
            {
                // Try to find an existing dialog
                var ExistingDialog = FindExistingAreYouSureDialog(AreYouSureDialogType.ShareMyScreen);

                if (ExistingDialog != null)
                {
                    // If dialog exists, bring it to front
                    AreYouSure = ExistingDialog;
                    AreYouSure.Activate();
                    return;
                }

                // If no dialog exists, create and show a new one
                CreateAndShowNewAreYouSureDialog();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Searches the application's open windows for the first AreYouSure whose dialog type
        /// matches the argument, so confirmation dialogs of other types are ignored.
        /// </summary>
        private AreYouSure FindExistingAreYouSureDialog(AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                return Application.Current.Windows
                .OfType<AreYouSure>()
                .FirstOrDefault(Dialog => Dialog.AreYouSureDialogType == AreYouSureDialogType);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
            // Reached only after an exception, so callers see null both when no dialog matches and
            // when the search failed; HandleAreYouSureDialog treats both as "create a new one".
            return null;
        }

        /// <summary>
        /// The dialog is modeless and owned by the main window. The confirmation handler is
        /// attached just after Show, and the dialog type passed in is the same one the handler
        /// later filters on.
        /// </summary>
        private void CreateAndShowNewAreYouSureDialog()
        {
            try
            {
                AreYouSure = new AreYouSure(AreYouSureDialogType.ShareMyScreen, UserConfirmedYes);
                AreYouSure.Owner = Application.Current.MainWindow;
                AreYouSure.Show();
                AreYouSure.AreYouSureUserConfirmedYes += AreYouSure_AreYouSureUserConfirmedYes;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The type check ignores confirmations raised for other dialog types. On a ShareMyScreen
        /// confirmation, the handler detaches itself from the dialog held in the field before
        /// sending, so one confirmation on that dialog produces one send.
        /// </summary>
        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                if (AreYouSureDialogType != AreYouSureDialogType.ShareMyScreen) { return; }

                AreYouSure.AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;
                SendShareMyScreenCommand();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Builds the SHARE_MY_SCREEN protocol string and sends it; it is called only from the
        /// confirmation handler, after the license and control checks have already passed in
        /// Execute.
        /// </summary>
        private void SendShareMyScreenCommand()
        {
            try
            {
                string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SHARE_MY_SCREEN);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(Protocol);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
