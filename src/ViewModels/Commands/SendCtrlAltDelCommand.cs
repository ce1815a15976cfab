/*
 * Sends a Ctrl+Alt+Del request to the rendering engine, guarded by a license check and then a
 * control check. Execute queries LicenseManager for FeaturesList.CtrlAltDelSupport, then
 * ViewerPermissions for control. If both succeed, it formats COMMAND.SEND_CTRL_ALT_DEL through
 * CommToRenderingEngineFormatter and passes the string to ChauffeurToRenderingEngine. A missing
 * license turns into a failure notification on the MainViewModel, and missing control opens or
 * refocuses a ControlRestriction dialog that receives the injected RequestControl command.
 * Exceptions in every method are passed to CrashHandler with RelaunchNewUI.
 */
using ViewerUI.Dialogs;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Models;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class SendCtrlAltDelCommand : CommandBase
    {
        /// <summary>
        /// Assigned once by the constructor and shared by Execute and the two restriction helpers;
        /// RequestControl is handed to the ControlRestriction dialog and not invoked here.
        /// </summary>
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;

        public SendCtrlAltDelCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
                                  CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.RequestControl = RequestControl;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// When the admin flag is set, the message is the admin-restriction template filled with
        /// the feature name and links the default hyperlink. Otherwise the subscription-plan
        /// template is filled with the feature name and the edition name, in that order, and links
        /// to an upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // The notification goes through the main window's DataContext cast to
                    // MainViewModel; a DataContext of another type makes the cast null, and the
                    // resulting exception is caught below.
                    string FeatureRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.CtrlAltDelSupport));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionMsg, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string EditionRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.CtrlAltDelSupport), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, EditionRestrictionMsg, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Only one ControlRestriction window is shown through this path: an existing one is
        /// brought to the front, otherwise a new modeless one owned by the main window is created
        /// with RequestControl.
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
                Logger.Info("SendCtrlAltDelCommand clicked");

                bool IsFeatureAvailable = false, IsFeatureRestrictedByAdmin = false;
                // The callee assigns both out parameters; the admin flag only chooses the
                // notification text when the feature is unavailable.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.CtrlAltDelSupport, out IsFeatureAvailable, out IsFeatureRestrictedByAdmin);

                // The license test runs first, so lacking the license wins over lacking control
                // when both apply.
                if (IsFeatureAvailable)
                {
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        // Both the protocol formatting and the send happen synchronously on the
                        // click; nothing is sent when either check fails.
                        string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SEND_CTRL_ALT_DEL);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(Protocol);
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
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
