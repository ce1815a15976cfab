/*
 * Gates a monitor switch behind the MultiMonitor license check. When the feature is available,
 * Execute formats a SwitchMonitor event carrying the command parameter and sends it to the
 * rendering engine. Otherwise it posts a failure notice on the main view model, worded by whether
 * an admin or the subscription plan blocks the feature. Exceptions in each method go to the crash
 * handler with a request to relaunch the UI.
 */
using System;
using System.Windows;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class ChooseMonitorCommand : CommandBase
    {
        /// <summary>
        /// Carries formatted protocol strings to the rendering engine, and is used only after the
        /// license check passes.
        /// </summary>
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly LicenseManager LicenseManager;

        public ChooseMonitorCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, LicenseManager LicenseManager)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;

                this.LicenseManager = LicenseManager;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // Admin block: the format string gets only the feature name, and the notice
                    // carries no hyperlink.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.MultiMonitor));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage);
                }
                else
                {
                    // Plan block: the format string gets the feature name and then the edition
                    // name, and the notice carries the UpgradePlan hyperlink.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.MultiMonitor), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage, HyperlinkID.UpgradePlan);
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
                Logger.Info("ChooseMonitorCommand clicked");
                // Both out flags come from one call. IsFeatureRestrictedByAdmin is read only when
                // the feature is unavailable, to pick the message.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.MultiMonitor, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                if (IsFeatureAvailable)
                {
                    // The parameter's text form becomes the event payload. A null parameter throws
                    // here and reaches the crash handler before anything is sent.
                    string msg = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.SwitchMonitor, parameter.ToString());
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(msg);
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
