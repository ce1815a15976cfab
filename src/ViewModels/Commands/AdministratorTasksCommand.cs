/*
 * Turns a selected administrator task into a message for the rendering engine. Execute first
 * checks control permission through ViewerPermissions, then GetAdministratorTaskCommand maps the
 * enum value to a protocol token. For three of the four handled tasks, that token is wrapped by
 * CommToRenderingEngineFormatter and sent at once through ChauffeurToRenderingEngine. Disk cleanup
 * instead opens a confirmation dialog, or brings an open one forward, and its message is sent only
 * from that dialog's confirmation event. Every method routes exceptions to the crash handler with
 * a relaunch argument instead of letting them reach the caller.
 */
#region NameSpaces

using Serilog;
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Resources;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

#endregion NameSpaces

namespace ViewerUI.ViewModels.Commands
{
    internal class AdministratorTasksCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly ViewerPermissions ViewerPermissions;

        /// <summary>
        /// Passed unchanged into each confirmation dialog this command creates; this class never
        /// invokes it itself.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;

        /// <summary>
        /// The cleanup dialog last found or created by HandleAreYouSureDialog, kept so the
        /// confirmation handler can detach itself from it.
        /// </summary>
        private AreYouSure AreYouSure;

        public AdministratorTasksCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions, CommandBase UserConfirmedYes)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.UserConfirmedYes = UserConfirmedYes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Returns true with a token only when Execute should send a message right away. It returns
        /// false with an empty token in two cases: when sending is deferred to the cleanup dialog,
        /// or when the option is unknown. In both cases Execute sends nothing.
        /// </summary>
        private bool GetAdministratorTaskCommand(AdministratorTasksCommands AdminTask, out string AdministratorTask)
        {
            AdministratorTask = string.Empty;

            try
            {
                switch (AdminTask)
                {
                    case AdministratorTasksCommands.CleanupDisk:
                        // Returns false on purpose: the cleanup message is sent later by
                        // AreYouSure_AreYouSureUserConfirmedYes, and only if the user confirms.
                        HandleAreYouSureDialog();
                        return false;

                    case AdministratorTasksCommands.ConfigureCleanup:
                        AdministratorTask = ProtocolDefinitions.AT_ConfigureCleanup;
                        return true;

                    case AdministratorTasksCommands.TaskScheduler:
                        AdministratorTask = ProtocolDefinitions.AT_TaskScheduler;
                        return true;

                    case AdministratorTasksCommands.UpdateGroupPolicy:
                        AdministratorTask = ProtocolDefinitions.AT_UpdateGroupPolicy;
                        return true;

                    default:
                        Logger.Error("Unhandled Administrator Task Option");
                        return false;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            // Reached only after an exception was passed to the crash handler, because every
            // switch branch returns.
            Logger.Info("GetAdministratorTaskCommand returned empty");
            return false;
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("Administrator Task Option clicked");

                // Without control permission, the method only logs an error, so no dialog opens
                // and nothing is sent.
                if (!ViewerPermissions.CheckIfControlAvailable())
                {
                    Logger.Error("Permission not available for the action performed");
                    return;
                }

                // Unboxing a parameter that is not this enum throws, and the exception goes to the
                // catch below.
                if (GetAdministratorTaskCommand((AdministratorTasksCommands)parameter, out string AdministratorTask))
                {
                    string FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.AdministratorTasks, AdministratorTask);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                // The handler detaches before sending, so this subscription sends at most one
                // cleanup message.
                AreYouSure.AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;
                // HandleAreYouSureDialog only opens the CleanupDiskQuickLaunch type, so the else
                // branch covers any other type the event reports.
                if (AreYouSureDialogType == AreYouSureDialogType.CleanupDiskQuickLaunch)
                {
                    string FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.AdministratorTasks, ProtocolDefinitions.AT_CleanupDisk);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
                }
                else
                    Logger.Error("Unhandled case in Administrator Tasks");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void HandleAreYouSureDialog()
        {
            try
            {
                AreYouSureDialogType AreYouSureDialog = AreYouSureDialogType.CleanupDiskQuickLaunch;

                // If a cleanup dialog is already open, it is brought forward instead of opening a
                // second one. No new handler is attached on that path.
                AreYouSure = Application.Current.Windows.OfType<AreYouSure>().FirstOrDefault(Dialog => Dialog.AreYouSureDialogType == AreYouSureDialog);
                if (AreYouSure != null)
                {
                    AreYouSure.Activate();
                    return;
                }

                AreYouSure = new AreYouSure(AreYouSureDialog, UserConfirmedYes);
                AreYouSure.Owner = Application.Current.MainWindow;
                AreYouSure.Show();
                // The handler is attached only to a newly created dialog, so repeated clicks do
                // not stack subscriptions.
                AreYouSure.AreYouSureUserConfirmedYes += AreYouSure_AreYouSureUserConfirmedYes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
