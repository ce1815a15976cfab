/*
 * Handles the file transfer toolbar action through two gates: the licence must allow
 * FileTransferFull, and ViewerPermissions must report that control is available. Passing both
 * sends the FILE_TRANSFER_BUTTON click protocol to the rendering engine. Failing the licence shows
 * an admin or subscription notice on the MainViewModel. Failing control opens a ControlRestriction
 * window that is handed the RequestControl command. Every method passes exceptions to the crash
 * handler with RelaunchNewUI.
 */
using System;
using System.Linq;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Services.Communication;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;

using Application = System.Windows.Application;

namespace ViewerUI.ViewModels.Commands
{
    public class FileTransferCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Command passed into the ControlRestriction window; this class never executes it itself.
        /// </summary>
        private readonly CommandBase RequestControl;

        public FileTransferCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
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
        /// Same notice logic as the chat command but naming FileTransferFull. The admin case uses
        /// the default hyperlink; the subscription case adds the edition name and the UpgradePlan
        /// link.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureRestrictionAdminRestrictionNotification = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.FileTransferFull));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionAdminRestrictionNotification, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string FeatureRestrictionSubscriptionNotification = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.FileTransferFull), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionSubscriptionNotification, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// If a ControlRestriction window is already open, this method brings it to the front with
        /// Activate instead of creating a second one.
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
                    // Setting Owner to the main window makes WPF keep the dialog above it and
                    // minimize or close it along with it; Show is modeless, so Execute returns
                    // without waiting for the dialog.
                    ControlRestriction controlRestriction = new ControlRestriction(RequestControl)
                    {
                        Owner = Application.Current.MainWindow
                    };

                    controlRestriction.Show();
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
                Logger.Info("FileTransferCommand clicked");

                bool IsFileTransferAvailable = false;
                bool IsRestrictedByAdmin = false;
                // The licence is checked before control, so a user without the feature gets the
                // restriction notice and never reaches the control dialog.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.FileTransferFull, out IsFileTransferAvailable, out IsRestrictedByAdmin);
                if (IsFileTransferAvailable)
                {
                    // Control availability is asked again on each click, so a change in
                    // permissions after construction applies to the next click.
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        string OnCommandClickProtocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.FILE_TRANSFER_BUTTON);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(OnCommandClickProtocol);
                    }
                    else
                    {
                        ShowControlRestrictionDialog();
                    }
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
