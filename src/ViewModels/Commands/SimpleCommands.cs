/*
 * Defines five UI commands that each turn a click into one protocol message for the rendering
 * engine. Three of them, blacken screen and disable remote input among them, follow the same
 * guarded path: LicenseManager checks the feature, ViewerPermissions checks control, and only then
 * are CommToRenderingEngineFormatter and ChauffeurToRenderingEngine used to build and send the
 * message. A failed license check becomes a MainViewModel notification, and missing control opens
 * or focuses a ControlRestriction dialog. SizeCommand and ExitViewerCommand skip both checks and
 * send directly, with SizeCommand choosing the message from its parameter. All methods hand
 * exceptions to CrashHandler with RelaunchNewUI.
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
    /// <summary>
    /// Sends COMMAND.BLACKEN_SCREEN after confirming that FeaturesList.BlackenScreen is licensed
    /// and that control is held. The fields are assigned once in the constructor, and
    /// RequestControl is only forwarded to the ControlRestriction dialog.
    /// </summary>
    public class BlackenScreenCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;

        public BlackenScreenCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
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
        /// Picks between two resource templates: the admin-restriction one, filled with the
        /// BlackenScreen feature name and using the default hyperlink, or the subscription-plan
        /// one, filled with the feature name and then the edition name and linking to an upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // If the main window's DataContext is not a MainViewModel, the as cast gives
                    // null and the NotifyUser call throws into the catch block.
                    string FeatureRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.BlackenScreen));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionMsg, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string EditionRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.BlackenScreen), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, EditionRestrictionMsg, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Keeps a single ControlRestriction window for this path: an open one is activated,
        /// otherwise a new modeless one owned by the main window is created with RequestControl.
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
                Logger.Info("BlackenScreenCommand clicked");

                bool IsFeatureAvailable = false, IsFeatureRestrictedByAdmin = false;
                // Both out values are assigned by the callee, so the false initialisers are
                // overwritten; the admin flag only selects the notification text when the feature
                // is unavailable.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.BlackenScreen, out IsFeatureAvailable, out IsFeatureRestrictedByAdmin);

                // License is tested before control, so a user lacking both gets the feature notice
                // and never sees the control dialog.
                if (IsFeatureAvailable)
                {
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.BLACKEN_SCREEN);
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

    /// <summary>
    /// Follows the same license-then-control path as BlackenScreenCommand. The license key it
    /// checks is FeaturesList.DisableInput, but the message it sends is COMMAND.BLOCK_INPUT, so a
    /// change to one of these two names has to be matched in the other place.
    /// </summary>
    public class DisableRemoteInputCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;

        public DisableRemoteInputCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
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
        /// The admin case uses the admin-restriction template with the DisableInput feature name
        /// and the default hyperlink; the other case also passes the edition name and links to a
        /// plan upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string FeatureRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.DisableInput));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictionMsg, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string EditionRestrictionMsg = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.DisableInput), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, EditionRestrictionMsg, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// An already open ControlRestriction window is focused instead of opening another;
        /// otherwise a new modeless dialog owned by the main window receives RequestControl.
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
                Logger.Info("DisableRemoteInputCommand clicked");

                bool IsFeatureAvailable = false, IsFeatureRestrictedByAdmin = false;
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.DisableInput, out IsFeatureAvailable, out IsFeatureRestrictedByAdmin);

                // Nothing is sent unless the DisableInput license passes and ViewerPermissions
                // reports control; each failure path only informs the user.
                if (IsFeatureAvailable)
                {
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        // Formats and sends the block-input message synchronously on the click,
                        // with no confirmation step.
                        string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.BLOCK_INPUT);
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

    /// <summary>
    /// Sends an actual-size or fit-to-screen request with no license or control check. It holds
    /// only the formatter and the sender.
    /// </summary>
    public class SizeCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public SizeCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
                                  CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Each branch builds one protocol string from the SizeCommands value and then sends it
        /// with a single SendMsgToRenderingEngine call at the end.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                // Starts empty and is only replaced when the parameter matches ActualSize or
                // FitToScreen.
                string Protocol = "";

                // The parameter is unboxed to SizeCommands in each comparison, so a null or
                // non-SizeCommands argument throws and goes to the catch block. Any other enum
                // value matches neither branch and is logged as an error.
                if ((SizeCommands)parameter == SizeCommands.ActualSize)
                {
                    Logger.Info("ActualSize clicked");
                    Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.ACTUAL_SIZE);
                }
                else if ((SizeCommands)parameter == SizeCommands.FitToScreen)
                {
                    Logger.Info("FitToScreen clicked");
                    Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.FIT_TO_SCREEN);
                }
                else
                    Logger.Error($"Unhandled size command: {(SizeCommands)parameter}");

                // Runs for every parameter value that got past the casts, after one of the three
                // branches above.
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(Protocol);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }

    /// <summary>
    /// Sends COMMAND.EXIT to the rendering engine on every click, with no license, permission or
    /// confirmation step, so any gating has to be added before the send in Execute.
    /// </summary>
    public class ExitViewerCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public ExitViewerCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
                                  CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Formats and sends the exit message in one synchronous step. If either call throws, the
        /// exception goes to CrashHandler and nothing more happens here.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("ExitViewerCommand clicked");

                string Protocol = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.EXIT);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(Protocol);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
