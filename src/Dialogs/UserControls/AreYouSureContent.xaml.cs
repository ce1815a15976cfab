/*
 * Shows a confirmation prompt whose text and button depend on AreYouSureDialogType. The
 * constructor checks the runtime type of the command it is given: an EndSessionCommand is kept as
 * EndSession with its NavigateToSessionSummary event hooked, and a UserConfirmedYesCommand is kept
 * as UserConfirmedYes with its UserConfirmedYes event hooked; a command of any other type is
 * stored in neither property. When either command event fires, the control detaches from the
 * commands it holds and raises CloseDialog. The yes path first raises AreYouSureUserConfirmedYes
 * with the dialog type, so the host learns which action was confirmed. Failures go to the crash
 * handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for AreYouSureContent.xaml
    /// </summary>
    public partial class AreYouSureContent : UserControl
    {
        /// <summary>
        /// Carries the dialog type given at construction, letting one handler in the host serve
        /// every kind of confirmation.
        /// </summary>
        public event EventHandler<AreYouSureDialogType> AreYouSureUserConfirmedYes;
        public event Action CloseDialog;

        /// <summary>
        /// Set once in the constructor; it selects the message and button in PopulateDialogContent
        /// and is passed along with AreYouSureUserConfirmedYes.
        /// </summary>
        private AreYouSureDialogType AreYouSureDialogType { get; set; }
        /// <summary>
        /// Null unless the command passed to the constructor is a UserConfirmedYesCommand.
        /// </summary>
        public CommandBase UserConfirmedYes { get; private set; }
        /// <summary>
        /// Null unless the command passed to the constructor is an EndSessionCommand.
        /// </summary>
        public CommandBase EndSession { get; private set; }

        public AreYouSureContent(AreYouSureDialogType AreYouSureDialogType, CommandBase CommandBase)
        {
            try
            {
                InitializeComponent();
                this.AreYouSureDialogType = AreYouSureDialogType;
                if (CommandBase is EndSessionCommand)
                {
                    EndSession = CommandBase;
                    (EndSession as EndSessionCommand).NavigateToSessionSummary += AreYouSureContent_NavigateToSessionSummary;
                }
                if (CommandBase is UserConfirmedYesCommand)
                {
                    UserConfirmedYes = CommandBase;
                    (UserConfirmedYes as UserConfirmedYesCommand).UserConfirmedYes += UserConfirmedYesCommand_UserConfirmedYes;
                }
                // Must come after the dialog type is stored, because the switch reads it.
                PopulateDialogContent();
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The host is told about the confirmation before the dialog is closed, so it still sees
        /// the open dialog while it reacts.
        /// </summary>
        private void UserConfirmedYesCommand_UserConfirmedYes()
        {
            try
            {
                AreYouSureUserConfirmedYes?.Invoke(this, AreYouSureDialogType);
                (UserConfirmedYes as UserConfirmedYesCommand).UserConfirmedYes -= UserConfirmedYesCommand_UserConfirmedYes;
                // EndSession is null unless the constructor got an EndSessionCommand, so the
                // unsubscribe is guarded.
                if (EndSession != null)
                {
                    (EndSession as EndSessionCommand).NavigateToSessionSummary -= AreYouSureContent_NavigateToSessionSummary;
                }
                CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Mirror of the yes handler for the end-session command, but it raises no confirmation
        /// event, only CloseDialog.
        /// </summary>
        private void AreYouSureContent_NavigateToSessionSummary()
        {
            try
            {
                // UserConfirmedYes may be null when the constructor got an EndSessionCommand,
                // hence the check.
                if (UserConfirmedYes != null)
                {
                    (UserConfirmedYes as UserConfirmedYesCommand).UserConfirmedYes -= UserConfirmedYesCommand_UserConfirmedYes;
                }
                (EndSession as EndSessionCommand).NavigateToSessionSummary -= AreYouSureContent_NavigateToSessionSummary;
                CloseDialog?.Invoke();
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void PopulateDialogContent()
        {
            try
            {
                // Example: RebootRemoteComputer shows the reboot text and the YesButton, while
                // EndSession shows its text with EndSessionButton instead of YesButton.
                switch (AreYouSureDialogType)
                {
                    case AreYouSureDialogType.EndSession:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForEndSessionConfirmation"].ToString();
                        EndSessionButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.RebootRemoteComputer:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForRebootConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.SafeModeRebootRemoteComputer:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForSafeModeRebootConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.ShareMyScreen:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForShareMyScreenConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.LockRemoteComputer:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForLockScreenConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.LogOffRemoteComputer:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForLogOffConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.ShutdownRemoteComputer:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForShutdownConfirmation"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    case AreYouSureDialogType.CleanupDiskQuickLaunch:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForCleanupDisk"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    // The only case that also relabels YesButton, using the Configure resource
                    // string.
                    case AreYouSureDialogType.SetupUnattendedAccess:
                        MessageBox.Text = Application.Current.Resources["AreYouSureForSetupUnattendedAccessConfirmation"].ToString();
                        YesButton.Content = Application.Current.Resources["Configure"].ToString();
                        YesButton.Visibility = Visibility.Visible;
                        break;
                    // An unknown type is only logged; the message text and both buttons are left
                    // as they were.
                    default:
                        Logger.Error($"Unhandled Are You Sure Dialog Type received: {AreYouSureDialogType}", nameof(PopulateDialogContent), 147);
                        break;
                }
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
