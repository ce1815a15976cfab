/*
 * Sends the clipboard-keystrokes command to the rendering engine when the UI command runs, but
 * only after two checks made in a fixed order. Execute first asks LicenseManager whether
 * FeaturesList.ClipboardSupport is available, then asks ViewerPermissions whether control is held.
 * Only when both pass does it build a protocol string with CommToRenderingEngineFormatter and hand
 * it to ChauffeurToRenderingEngine. A failed license check posts a failure notification through
 * the main window's MainViewModel, and a failed control check opens or focuses a
 * ControlRestriction dialog wired to the injected RequestControl command. Each method hands
 * exceptions to CrashHandler with RelaunchNewUI rather than letting them escape.
 */
using ViewerUI.Dialogs;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.ViewModels.Commands;
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Models;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class SendClipboardKeystrokesCommand : CommandBase
    {
        /// <summary>
        /// All five fields are assigned once in the constructor and then read by Execute and both
        /// private helpers; RequestControl is only forwarded to the ControlRestriction dialog,
        /// never executed in this class.
        /// </summary>
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;

        public SendClipboardKeystrokesCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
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
        /// Chooses the message by cause. If an administrator restricted the feature, the text
        /// carries only the feature name and uses the default hyperlink. Otherwise the resource
        /// template gets the feature name as its first argument and the current edition name as its
        /// second, and the notification links to a plan upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // The resource lookup by key returns an object, so ToString turns the template
                    // into the format string; if the main window's DataContext is not a
                    // MainViewModel, the as cast yields null and the NotifyUser call throws into
                    // the catch below.
                    string FeatureRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ClipboardSupport));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionMsg, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string EditionRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ClipboardSupport), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, EditionRestrictionMsg, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Reuses an open ControlRestriction window if one exists, so repeated clicks focus that
        /// window instead of stacking copies. A new dialog is owned by the main window and shown
        /// modelessly with Show, so Execute returns without waiting for it.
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
                Logger.Info("SendClipboardKeystrokesCommand clicked");

                bool IsFeatureAvailable = false, IsFeatureRestrictedByAdmin = false;
                // CheckIfFeatureAvailable must assign both out values, so the false initialisers
                // above never reach the branches; IsFeatureRestrictedByAdmin is only consulted
                // when IsFeatureAvailable is false.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.ClipboardSupport, out IsFeatureAvailable, out IsFeatureRestrictedByAdmin);

                if (IsFeatureAvailable)
                {
                    // Licensing is checked before control, so a user who lacks both sees the
                    // feature notice rather than the control dialog.
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SEND_CLIPBOARD_KEYSTROKES);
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
