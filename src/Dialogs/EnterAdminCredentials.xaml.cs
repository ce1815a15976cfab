/*
 * Hosts the admin credential form in the DialogSkeleton frame, passing it the
 * CanShowChooseFromCredentialManager flag and three commands. The constructor wires the content's
 * CloseDialog. Loaded sets the caption height, the icon and the ElevateToAdminHeader title, hooks
 * the close button and gives the content a reference back to this window. Closing through the
 * content detaches handlers and closes quietly, while the close button also logs a cancel and
 * raises this window's CloseDialog before closing. UpdateElevationFailureErrorMessage forwards a
 * failure message to the form.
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
    /// Interaction logic for EnterAdminCredentials.xaml
    /// </summary>
    public partial class EnterAdminCredentials : Window
    {
        /// <summary>
        /// This field is public, so callers can reach the form directly and not only through
        /// UpdateElevationFailureErrorMessage.
        /// </summary>
        public readonly EnterAdminCredentialsContent EnterAdminCredentialsContent;
        public EnterAdminCredentials(bool CanShowChooseFromCredentialManager, CommandBase ChooseFromCredentialManager, CommandBase ApplyCredentials, CommandBase PromptAtCustomerEnd)
        {
            try
            {
                InitializeComponent();
                EnterAdminCredentialsContent = new EnterAdminCredentialsContent(CanShowChooseFromCredentialManager, ChooseFromCredentialManager, ApplyCredentials, PromptAtCustomerEnd);
                EnterAdminCredentialsContent.CloseDialog += EnterAdminCredentialsContent_CloseDialog;
                DialogSkeleton.DialogContent.Content = EnterAdminCredentialsContent;
                Loaded += EnterAdminCredentials_Loaded;

                Logger.Info("Displaying EnterAdminCredentials dialog");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void EnterAdminCredentialsContent_CloseDialog()
        {
            try
            {
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                EnterAdminCredentialsContent.CloseDialog -= EnterAdminCredentialsContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void EnterAdminCredentials_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as System.Windows.Media.DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["ElevateToAdminHeader"].ToString();
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
                // The back reference is set only once the window has loaded, so the content holds
                // no window reference before Loaded fires.
                EnterAdminCredentialsContent.EnterAdminCredentials = this;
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
                Logger.Info("Enter Admin Credentials cancelled");
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                EnterAdminCredentialsContent.CloseDialog -= EnterAdminCredentialsContent_CloseDialog;
                // This event is raised on the close-button path but not when the content closes
                // the dialog, so subscribers hear only about a user cancel from the title bar.
                CloseDialog?.Invoke();
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public void UpdateElevationFailureErrorMessage(string Message)
        {
            try
            {
                EnterAdminCredentialsContent.UpdateElevationFailureErrorMessage(Message);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Raised with no arguments when the user cancels through the title-bar close button, just
        /// before the window closes.
        /// </summary>
        public event Action CloseDialog;
    }
}
