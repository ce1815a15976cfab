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
    /// Logic of Idle Session Timeout Confirmation dialog
    /// </summary>
    public partial class IdleSessionTimeoutConfirmation : Window
    {
        #region private properties

        /// <summary>
        /// Property for Idle Session Timeout Confirmation dialog content
        /// </summary>
        private IdleSessionTimeoutConfirmationContent IdleSessionTimeoutConfirmationContent { get; set; }
        
        #endregion

        /// <summary>
        /// Initialize an instance of Idle Session Timeout Confirmation dialog
        /// </summary>
        public IdleSessionTimeoutConfirmation(CommandBase KeepSessionIdleSessionTimeout)
        {
            // Any failure while building the dialog goes to the crash handler, which is asked to
            // relaunch the UI rather than leave a half-built window on screen.
            try
            {
                InitializeComponent();

                IdleSessionTimeoutConfirmationContent = new IdleSessionTimeoutConfirmationContent(KeepSessionIdleSessionTimeout);
                IdleSessionTimeoutConfirmationContent.CloseDialog += IdleSessionTimeoutConfirmationContent_CloseDialog;

                // The shared skeleton supplies the title bar, icon and close button; this dialog
                // only fills its content area.
                DialogSkeleton.DialogContent.Content = IdleSessionTimeoutConfirmationContent;

                Loaded += IdleSessionTimeoutConfirmation_Loaded;

                Logger.Info("Displaying Idle Session Timeout Confirmation dialog");
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #region events handler

        /// <summary>
        /// Handle Idle Session Timeout Confirmation dialog loaded event
        /// </summary>
        private void IdleSessionTimeoutConfirmation_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Titlebar has no ActualHeight until layout has run, so the caption height is set
                // here in Loaded rather than in the constructor. This makes the custom title bar
                // draggable.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["IdleSessionTimeout"].ToString();
                // The close button is wired on Loaded and unwired in both close paths, so each
                // path detaches both handlers before closing.
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle close dialog click event
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both subscriptions are removed before Close, so a late event from the content or
                // the button cannot call Close on a window that is already closed.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                IdleSessionTimeoutConfirmationContent.CloseDialog -= IdleSessionTimeoutConfirmationContent_CloseDialog;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle close dialog event from Idle Session Timeout Confirmation dialog content
        /// </summary>
        private void IdleSessionTimeoutConfirmationContent_CloseDialog()
        {
            try
            {
                // This mirrors CloseDialog_Click: both handlers are detached first, whichever side
                // starts the close.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                IdleSessionTimeoutConfirmationContent.CloseDialog -= IdleSessionTimeoutConfirmationContent_CloseDialog;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Kill Idle Session Timeout Confirmation dialog instance
        /// </summary>
        public void KillDialog()
        {
            try
            {
                // Closing is delegated to the content, which is expected to raise CloseDialog, and
                // that event then shuts this window.
                IdleSessionTimeoutConfirmationContent.KillDialog();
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
