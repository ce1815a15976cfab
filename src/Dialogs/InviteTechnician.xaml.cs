/*
 * Builds a dialog window around an InviteTechnicianContent created with the send-invite command
 * and placed inside the shared DialogSkeleton frame. Title-bar setup waits for the Loaded handler,
 * which also wires the skeleton's close button. A click on that button logs the cancellation,
 * detaches itself and closes the window. Each step passes failures to the crash handler with the
 * relaunch argument.
 */
#region namespaces

using System;
using System.Windows;
using System.Windows.Media;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;
using ViewerUI.ViewModels.Commands;

#endregion

namespace ViewerUI.Dialogs
{    
    /// <summary>
    /// Logic of Invite technician dialog
    /// </summary>
    public partial class InviteTechnician : Window
    {
        #region Private fields

        /// <summary>
        /// Invite technician content
        /// </summary>
        private readonly InviteTechnicianContent InviteTechnicianContent;
        #endregion

        /// <summary>
        /// Initialize an instance of technician invitation dialog
        /// </summary>
        public InviteTechnician(CommandBase InviteTechnicianSendInvite)
        {
            try
            {
                InitializeComponent();

                // The window subscribes to no event of this content, so the skeleton's close
                // button is the only path in this class that closes the dialog.
                InviteTechnicianContent = new InviteTechnicianContent(InviteTechnicianSendInvite);
                
                DialogSkeleton.DialogContent.Content = InviteTechnicianContent;

                Loaded += InviteTechnician_Loaded;

                Logger.Info("Displaying Invite Technician dialog");
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #region events handler

        /// <summary>
        /// Handle invite technician dialog loaded event
        /// </summary>
        private void InviteTechnician_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This runs in Loaded rather than the constructor because ActualHeight is zero
                // until the first layout pass. The title bar's rendered height becomes the
                // window's draggable caption area.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["InviteTechnicianHeader"].ToString();
                // Subscribed once per Loaded; the click handler removes it again before closing.
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle invite technician dialog close dialog click event
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Logger.Info("Invite technician cancelled");

                // Detaching before Close leaves no handler on the button pointing at the closed
                // window.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion
    }
}
