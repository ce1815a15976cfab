/*
 * Asks the rendering engine to run as a service, gated by two checks in order: the
 * ElevateToAdminMode license feature, then whether this viewer has control. When both pass,
 * Execute sends a RUN_AS_SERVICE command-click message through the formatter and the chauffeur. A
 * failed license check leads to a failure notice that blames either an admin restriction or the
 * plan. Lacking control opens, or brings forward, a single ControlRestriction dialog that is
 * handed the RequestControl command. Failures in Execute, the notice and the dialog go to the
 * crash handler with a UI relaunch request.
 */
using System;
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
    public class ElevateToAdminModeCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Passed to the ControlRestriction dialog; this class never executes it itself.
        /// </summary>
        private readonly CommandBase RequestControl;

        public ElevateToAdminModeCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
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
                // Construction failures are only logged here, not passed to the crash handler, and
                // the object is still created.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }

        }

        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // Admin restriction: the message is built from the feature name alone and
                    // shown without a link.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ElevateToAdminMode));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage);
                }
                else
                {
                    // Plan restriction: the format arguments are the feature name and then the
                    // edition name, and the UpgradePlan hyperlink is attached.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.ElevateToAdminMode), LicenseManager.GetEditionName());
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
                // At most one ControlRestriction window is kept. An existing one is activated, and
                // no second one is created.
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                    return;
                }
                // Shown modeless with the main window as owner, so Execute returns as soon as the
                // dialog opens.
                new ControlRestriction(RequestControl)
                {
                    Owner = Application.Current.MainWindow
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
                Logger.Info("ElevateToAdminModeCommand clicked");
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.ElevateToAdminMode, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                if (IsFeatureAvailable)
                {
                    // Control is checked only after the license passes, so an unlicensed user sees
                    // the restriction notice rather than this dialog.
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        string runAsService = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.RUN_AS_SERVICE);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(runAsService);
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
