/*
 * Handles the chat toolbar action: Execute asks LicenseManager whether InstantChat is available.
 * If it is, the formatter turns the CHAT command into a protocol string, which
 * ChauffeurToRenderingEngine sends. If it is not, NotifyFeatureRestriction shows a failure notice
 * through the main window's MainViewModel. Every method passes exceptions to the crash handler
 * with RelaunchNewUI instead of letting them reach the caller.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;

using Application = System.Windows.Application;

namespace ViewerUI.ViewModels.Commands
{
    public class ChatCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly LicenseManager LicenseManager;

        /// <summary>
        /// Only stores the three collaborators; a failure here goes to the crash handler like the
        /// other members.
        /// </summary>
        public ChatCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, LicenseManager LicenseManager)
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

        /// <summary>
        /// Builds the notice from a localized resource format string. The admin case fills in only
        /// the feature name and uses the default hyperlink. The subscription case also fills in the
        /// edition name and offers the UpgradePlan link.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // If the main window's DataContext is not a MainViewModel, the cast below
                    // yields null and the NotifyUser call throws, which the catch hands to the
                    // crash handler.
                    string FeatureRestrictionAdminRestrictionNotification = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.InstantChat));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionAdminRestrictionNotification, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string FeatureRestrictionSubscriptionNotification = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.InstantChat), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionSubscriptionNotification, HyperlinkID.UpgradePlan);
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
                Logger.Info("ChatCommand clicked");

                bool IsInstantChatAvailable = false;
                bool IsRestrictedByAdmin = false;
                // Both flags start false and are filled by the license check; IsRestrictedByAdmin
                // is read only when the feature is unavailable, to pick which notice to show.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.InstantChat, out IsInstantChatAvailable, out IsRestrictedByAdmin);
                if (IsInstantChatAvailable)
                {
                    string OnCommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.CHAT);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(OnCommandClickProtocol);
                }
                else
                {
                    NotifyFeatureRestriction(IsRestrictedByAdmin);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
