/*
 * Shows a confirmation window for one AreYouSureDialogType, hosting an AreYouSureContent inside
 * the shared DialogSkeleton frame. The constructor builds the content from the passed command and
 * wires its events. The Loaded handler then sizes the caption area, sets the icon and the title
 * for the dialog type, and hooks the skeleton's close button. A yes from the content is re-raised
 * as this window's AreYouSureUserConfirmedYes, carrying the dialog type. Either the content's
 * CloseDialog or the close button detaches the handlers and closes the window, and every handler
 * sends exceptions to the crash handler with RelaunchNewUI.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for AreYouSure.xaml
    /// </summary>
    public partial class AreYouSure : Window
    {
        /// <summary>
        /// Built in the constructor from the passed command, and read by both close paths to detach
        /// handlers.
        /// </summary>
        private readonly AreYouSureContent AreYouSureContent;
        public AreYouSureDialogType AreYouSureDialogType { get; set; }
        /// <summary>
        /// Raised with the dialog type when the content reports a yes, so callers learn which
        /// confirmation was accepted without subscribing to the content control themselves.
        /// </summary>
        public event EventHandler<AreYouSureDialogType> AreYouSureUserConfirmedYes;

        public AreYouSure(AreYouSureDialogType AreYouSureDialogType, CommandBase CommandBase)
        {
            try
            {
                InitializeComponent();
                this.AreYouSureDialogType = AreYouSureDialogType;
                // Only a UserConfirmedYesCommand gets its yes event forwarded. An
                // EndSessionCommand builds the same content, but nothing here subscribes to its
                // yes event, so this window does not raise AreYouSureUserConfirmedYes through this
                // path in that case.
                if (CommandBase is UserConfirmedYesCommand)
                {
                    AreYouSureContent = new AreYouSureContent(AreYouSureDialogType, CommandBase);
                    AreYouSureContent.AreYouSureUserConfirmedYes += AreYouSureContent_AreYouSureUserConfirmedYes;
                }
                else if (CommandBase is EndSessionCommand)
                {
                    AreYouSureContent = new AreYouSureContent(AreYouSureDialogType, CommandBase);
                }
                AreYouSureContent.CloseDialog += AreYouSureContent_CloseDialog;
                DialogSkeleton.DialogContent.Content = AreYouSureContent;
                Loaded += AreYouSure_Loaded;

                Logger.Info("Displaying are you sure dialog");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void AreYouSureContent_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                // The null-conditional invoke means that with no subscriber the confirmation is
                // dropped without error.
                AreYouSureUserConfirmedYes?.Invoke(this, AreYouSureDialogType);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void AreYouSureContent_CloseDialog()
        {
            try
            {
                // All handlers are detached before Close, so no later click or content event
                // reaches this closed window. Removing the yes handler is a no-op in the
                // EndSessionCommand case, where it was never added, and removing the click handler
                // is a no-op if Loaded never ran.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                AreYouSureContent.AreYouSureUserConfirmedYes -= AreYouSureContent_AreYouSureUserConfirmedYes;
                AreYouSureContent.CloseDialog -= AreYouSureContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void AreYouSure_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This runs in Loaded because ActualHeight stays 0 until layout. The measured
                // height makes the custom title bar act as the window's caption, so the window can
                // be dragged by it.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as System.Windows.Media.DrawingImage;

                // Each listed type maps to one string resource for the title. An unlisted value is
                // only logged and leaves the title as set in XAML, and the close button is still
                // hooked below.
                switch (AreYouSureDialogType)
                {
                    case AreYouSureDialogType.EndSession:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["EndSessionConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.RebootRemoteComputer:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["RebootConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.SafeModeRebootRemoteComputer:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["SafeModeRebootConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.ShareMyScreen:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["ShareMyScreenConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.LockRemoteComputer:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["LockScreenConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.LogOffRemoteComputer:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["LogOffConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.ShutdownRemoteComputer:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["ShutdownConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.CleanupDiskQuickLaunch:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["CleanupDiskConfirmation"].ToString();
                        break;
                    case AreYouSureDialogType.SetupUnattendedAccess:
                        DialogSkeleton.DialogTitle.Text = Application.Current.Resources["SetupUnattendedAccess"].ToString();
                        break;
                    default:
                        Logger.Error($"Unhandled Are You Sure Dialog Type received: {AreYouSureDialogType}");
                        break;
                }
                // The click handler is subscribed here rather than in the constructor, so it
                // exists only once the window has loaded. Both close paths remove it.
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same teardown as the content's close path, so whichever path fires
                // first leaves nothing subscribed.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                AreYouSureContent.AreYouSureUserConfirmedYes -= AreYouSureContent_AreYouSureUserConfirmedYes;
                AreYouSureContent.CloseDialog -= AreYouSureContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
