/*
 * Opens the invite-technician dialog when the InviteTechnician license feature is available.
 * Otherwise it posts a failure notice naming either an admin restriction or the subscription plan
 * as the cause. No control check or rendering engine message is involved; the dialog is simply
 * handed the InviteTechnicianSendInvite command. Only one dialog instance is kept open, so a
 * repeat click activates the existing one.
 */
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class InviteTechnicianCommand : CommandBase
    {
        /// <summary>
        /// Passed into the dialog rather than executed here.
        /// </summary>
        private readonly CommandBase InviteTechnicianSendInvite;
        private readonly LicenseManager LicenseManager;

        public InviteTechnicianCommand(LicenseManager LicenseManager, CommandBase InviteTechnicianSendInvite)
        {
            try
            {
                this.InviteTechnicianSendInvite = InviteTechnicianSendInvite;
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
                    // Admin case: only the feature name fills the format string, and no link is
                    // added.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.InviteTechnician));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage);
                }
                else
                {
                    // Plan case: the feature name and edition name fill the format string in that
                    // order, and the UpgradePlan link is added.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.InviteTechnician), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ShowInviteTechnicianDialog()
        {
            try
            {
                // Looks among the open windows for an existing InviteTechnician dialog, so repeat
                // clicks reuse it instead of stacking copies.
                if (Application.Current.Windows.OfType<Dialogs.InviteTechnician>().Any())
                {
                    Application.Current.Windows.OfType<Dialogs.InviteTechnician>().First().Activate();
                    return;
                }
                // Shown modeless, with the main window as owner.
                new Dialogs.InviteTechnician(InviteTechnicianSendInvite)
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
                Logger.Info("InviteTechnicianCommand clicked");
                // Only the license is checked here; inviting needs no control permission.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.InviteTechnician, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                if (IsFeatureAvailable)
                {
                    ShowInviteTechnicianDialog();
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
