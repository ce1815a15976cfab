/*
 * Shows the post-session feedback dialog: a LeaveFeedbackContent built with the submit command
 * sits in the shared DialogSkeleton frame, and the window reacts to two events from it. A
 * reposition event lifts the window once. A close event detaches handlers, closes the window on
 * the UI thread and then raises FeedbackSentSuccessfully. Once loaded, the window sets its title
 * bar and snaps to the main window's lower-right corner. The title-bar close button only hides it,
 * so the instance and its subscriptions stay alive.
 */
#region namespaces

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;
#endregion

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Logic of Leave Feedback dialog
    /// </summary>
    public partial class LeaveFeedback : Window
    {
        #region Private fields

        /// <summary>
        /// Leave feedback content
        /// </summary>
        private readonly LeaveFeedbackContent LeaveFeedbackContent;

        #endregion

        #region event handlers

        /// <summary>
        /// Event invoked when feedback is sent successfully
        /// </summary>
        public event Action FeedbackSentSuccessfully;

        #endregion

        /// <summary>
        /// Initialize an instance of Leave Feedback Dialog
        /// </summary>
        public LeaveFeedback(CommandBase SubmitFeedback)
        {
            try
            {
                InitializeComponent();

                LeaveFeedbackContent = new LeaveFeedbackContent(SubmitFeedback);
                // These two subscriptions are how the content drives this window, and each handler
                // removes its own subscription when it runs.
                LeaveFeedbackContent.CloseDialog += LeaveFeedbackContent_CloseDialog;
                LeaveFeedbackContent.RepositionDialog += LeaveFeedbackContent_RepositionDialog;

                DialogSkeleton.DialogContent.Content = LeaveFeedbackContent;

                Loaded += LeaveFeedback_Loaded;

                Logger.Info("Displaying Leave feedback dialog");
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #region events handler

        /// <summary>
        /// Handle close dialog event from leave feedback dialog content
        /// </summary>
        private void LeaveFeedbackContent_CloseDialog()
        {
            try
            {
                // Both handlers are removed before closing, so a later click or a second close
                // event cannot reach a closed window.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                LeaveFeedbackContent.CloseDialog -= LeaveFeedbackContent_CloseDialog;
                // Invoke runs the close on the application's UI thread and waits for it, so the
                // event below is raised only after Close has returned or failed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        Close();
                    }
                    catch (Exception ex)
                    {
                        // A failed Close is only logged and swallowed here, so
                        // FeedbackSentSuccessfully is still raised afterwards.
                        Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                    }
                });

                FeedbackSentSuccessfully?.Invoke();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one only logs failures and does not call the
                // crash handler.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// Handle reposition event from leave feedback dialog content
        /// </summary>
        private void LeaveFeedbackContent_RepositionDialog()
        {
            try
            {
                // Unsubscribing first means the shift happens at most once per window, even if the
                // content raises the event again.
                LeaveFeedbackContent.RepositionDialog -= LeaveFeedbackContent_RepositionDialog;
                // Moves the window 190 device-independent units upward; for example, a Top of 520
                // becomes 330.
                Top -= 190;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle leave feedback dialog loaded event
        /// </summary>
        private void LeaveFeedback_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["HowWasTheSession"].ToString();
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;

                // Positioning waits for Loaded because the dialog's ActualWidth and ActualHeight
                // are zero before layout.
                PositionDialog();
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
                // Hide keeps the window object and its event subscriptions, unlike the content's
                // close path, which closes the window.
                Hide();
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
        /// To position the leave feedback dialog
        /// </summary>
        public void PositionDialog()
        {
            try
            {
                // Reads the main window's private actual-position fields through reflection. If a
                // field is missing, GetField returns null and the resulting exception goes to the
                // crash handler.
                var LeftAdjust = (double)typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);
                var TopAdjust = (double)typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);

                // Places the dialog 20 units inside the main window's right edge and 30 above its
                // bottom edge. For example, with left 100, width 1200 and dialog width 400, Left
                // is 100 + 1200 − 400 − 20 = 880.
                Left = LeftAdjust + Application.Current.MainWindow.ActualWidth - ActualWidth - 20;
                Top = TopAdjust + Application.Current.MainWindow.ActualHeight - ActualHeight - 30;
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
