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
    /// Logic of Invite customer via email dialog
    /// </summary>
    public partial class InviteCustomerViaEmail : Window
    {
        #region Private fields

        /// <summary>
        /// Email invitation content
        /// </summary>
        private readonly InviteCustomerViaEmailContent InviteCustomerViaEmailContent;
        #endregion

        /// <summary>
        /// Initialize an instance of email invitation dialog
        /// </summary>
        public InviteCustomerViaEmail(CommandBase InviteCustomerViaEmailSendInvite)
        {
            // Construction failures go to the crash handler, which relaunches the UI.
            try
            {
                InitializeComponent();
                
                InviteCustomerViaEmailContent = new InviteCustomerViaEmailContent(InviteCustomerViaEmailSendInvite);
                // The content raises CloseDialog when it finishes. The matching unsubscribe
                // happens in both close paths.
                InviteCustomerViaEmailContent.CloseDialog += InviteCustomerViaEmailContent_CloseDialog;

                DialogSkeleton.DialogContent.Content = InviteCustomerViaEmailContent;

                Loaded += InviteCustomerViaEmail_Loaded;

                Logger.Info("Displaying Invite Customer Via Email dialog");
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #region events handler

        /// <summary>
        /// Handle invite customer via email dialog loaded event
        /// </summary>
        private void InviteCustomerViaEmail_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Titlebar's size is only known after layout, so the drag area of the custom
                // chrome is set on Loaded.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["InviteCustomer"].ToString();
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle invite customer via email dialog close dialog click event
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the title-bar close path logs a cancellation. A close requested by the
                // content is not logged as cancelled.
                Logger.Info("Invite customer via email cancelled");
                
                // Both subscriptions are released before Close, so neither source can close an
                // already-closed window again.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;

                InviteCustomerViaEmailContent.CloseDialog -= InviteCustomerViaEmailContent_CloseDialog;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle invite customer via email dialog content close dialog event
        /// </summary>
        private void InviteCustomerViaEmailContent_CloseDialog()
        {
            try
            {
                // This matches the cancel path: both handlers are detached first, then the window
                // closes.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                InviteCustomerViaEmailContent.CloseDialog -= InviteCustomerViaEmailContent_CloseDialog;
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
