/*
 * Shows an elevation-failure message in the DialogSkeleton frame, with the failure icon and the
 * FailedToElevateToAdminMode title. The constructor builds and places the content and logs that
 * the dialog is displayed. Loaded sets the caption height, the icon and the title, and hooks the
 * close button. UpdateErrorMsg lets the owner replace the message on the open window by passing it
 * through to the content.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for ElevateToAdminModeErrorBox.xaml
    /// </summary>
    public partial class ElevateToAdminModeErrorBox : Window
    {
        /// <summary>
        /// This field is kept so UpdateErrorMsg can reach the content after construction.
        /// </summary>
        private readonly ElevateToAdminModeErrorBoxContent ElevateToAdminModeErrorBoxContent;
        public ElevateToAdminModeErrorBox(string Message)
        {
            try
            {
                InitializeComponent();
                ElevateToAdminModeErrorBoxContent = new ElevateToAdminModeErrorBoxContent(Message);
                DialogSkeleton.DialogContent.Content = ElevateToAdminModeErrorBoxContent;
                Loaded += ElevateToAdminModeErrorBox_Loaded;

                Logger.Info("Displaying Elevate To Admin Mode Error Box dialog");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ElevateToAdminModeErrorBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["FailureNotificationDrawingImage"] as System.Windows.Media.DrawingImage;
                // The fixed 25 by 25 size applies only to this dialog's failure icon, since the
                // other dialogs leave the skeleton's icon size unchanged.
                DialogSkeleton.DialogIcon.Height = 25;
                DialogSkeleton.DialogIcon.Width = 25;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["FailedToElevateToAdminMode"].ToString();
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
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// This works before or after Loaded, because the content is created in the constructor.
        /// </summary>
        public void UpdateErrorMsg(string Message)
        {
            try
            {
                ElevateToAdminModeErrorBoxContent.UpdateErrorMessage(Message);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
