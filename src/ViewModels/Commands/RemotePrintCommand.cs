/*
 * Starts remote printing by sending a REMOTE_PRINT_BUTTON command-click message to the rendering
 * engine, but only after two checks in order: the RemotePrint license feature, then this viewer's
 * control permission. A failed license check yields a failure notice saying whether an admin or
 * the subscription plan blocks printing. Without control, the user instead gets a single
 * ControlRestriction dialog carrying the RequestControl command. Exceptions in Execute and in the
 * helpers go to the crash handler with a UI relaunch request, while the constructor only logs
 * them.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class RemotePrintCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        /// <summary>
        /// Queried on every Execute rather than once at construction.
        /// </summary>
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Handed to the ControlRestriction dialog; never executed by this class.
        /// </summary>
        private readonly CommandBase RequestControl;

        public RemotePrintCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
        {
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
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }

        }

        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // Admin restriction: the feature name is the only format argument, and the
                    // notice has no link.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.RemotePrint));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage);
                }
                else
                {
                    // Plan restriction: the feature name and then the edition name fill the format
                    // string, and the UpgradePlan hyperlink is attached.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.RemotePrint), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ShowControlRestrictionDialog()
        {
            try
            {
                // Keeps a single ControlRestriction window: an open one is activated and the
                // method returns without creating another.
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                    return;
                }
                // Modeless and owned by the main window; Execute does not wait for it to close.
                new ControlRestriction(RequestControl)
                {
                    Owner= Application.Current.MainWindow
                }.Show();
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
                Logger.Info("RemotePrintCommand clicked");
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.RemotePrint, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                // When the license is unavailable, the code goes straight to the notice and
                // control is not checked.
                if (IsFeatureAvailable)
                {
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        // The print message carries only the command, with no parameter from the
                        // caller.
                        string RemotePrintMsg = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.REMOTE_PRINT_BUTTON);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(RemotePrintMsg);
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
