using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;

using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;
using ViewerUI.Services.Notifications;
using ViewerUI.Services.CrashHandler;


using ViewerControlLibrary;


namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for LeaveFeedbackContent.xaml
    /// </summary>
    public partial class LeaveFeedbackContent : UserControl
    {
        /// <summary>
        /// Serves the purpose of communicating with dialog view
        /// when triggering/acting on any changes
        /// </summary>
        public event Action CloseDialog;
        /// <summary>
        /// Raised before the extra feedback controls are made visible, so the dialog is told to
        /// reposition while still at its compact size.
        /// </summary>
        public event Action RepositionDialog;

        /// <summary>
        /// Used to hold selected rating value
        /// </summary>
        private int FeedbackRating { get; set; }
        /// <summary>
        /// Used to store any comments given by user
        /// </summary>
        private string FeedbackComment { get; set; }


        /// <summary>
        /// This command will be used to send feedback
        /// </summary>
        public CommandBase SubmitFeedback { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="SubmitFeedback"></param>
        public LeaveFeedbackContent(CommandBase SubmitFeedback)
        {
            // Any failure here, including a command that is not a SubmitFeedbackCommand, is routed
            // to the crash handler with a UI relaunch.
            try
            {
                InitializeComponent();

                // The command must be a SubmitFeedbackCommand; the casts below yield null
                // otherwise and the subscription throws.
                this.SubmitFeedback = SubmitFeedback;
                (this.SubmitFeedback as SubmitFeedbackCommand).CloseLeaveFeedbackDialog += LeaveFeedbackContent_CloseLeaveFeedbackDialog;
                (this.SubmitFeedback as SubmitFeedbackCommand).GetFeedbackDetails += LeaveFeedbackContent_GetFeedbackDetails;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// This method will be called  when user clicks on the feedback
        /// text edit box. Upon click, textbox placeholder text will be
        /// deleted and textbox opacity will be set to higher value for
        /// clarity.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleFeedbackBoxClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the untouched placeholder is cleared, so a second click never wipes text
                // the user has typed.
                if (FeedbackField.Text.Equals(Application.Current.Resources["FeedbackBoxPlaceholder"].ToString()))
                {
                    FeedbackBox.Opacity = 0.9;
                    FeedbackBox.Focus();
                    FeedbackField.Text = string.Empty;

                    // Marking the press handled stops the RichTextBox from placing a caret in the
                    // text that was just removed.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }


        /// <summary>
        /// Event handler for unsubscribing events and triggering close dialog action
        /// thus closing the dialog.
        /// </summary>
        private void LeaveFeedbackContent_CloseLeaveFeedbackDialog()
        {
            try
            {
                (SubmitFeedback as SubmitFeedbackCommand).CloseLeaveFeedbackDialog -= LeaveFeedbackContent_CloseLeaveFeedbackDialog;
                (SubmitFeedback as SubmitFeedbackCommand).GetFeedbackDetails -= LeaveFeedbackContent_GetFeedbackDetails;

                // Both subscriptions are dropped before closing, so a later run of the shared
                // command cannot reach a closed dialog.
                CloseDialog?.Invoke();
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// Event handler for invoking sending feedback method where feedback
        /// details are passed. Upon success/attempt, notification are displayed
        /// accordingly.
        /// 
        /// Also takes care of UI access on another thread by invoking the action
        /// on main thread.
        /// </summary>
        private async void LeaveFeedbackContent_GetFeedbackDetails()
        {
            try
            {
                // Created before any await so both notification branches below use the same
                // service instance.
                NotificationService NotificationService = new NotificationService();

                // FeedbackField belongs to the UI thread, so the comment is read through the
                // dispatcher before the send.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // If the box was never clicked, this still holds the placeholder text, and
                        // an empty comment is sent instead.
                        FeedbackComment = FeedbackField.Text.Equals(Application.Current.Resources["FeedbackBoxPlaceholder"].ToString()) ? string.Empty : FeedbackField.Text;
                    }
                    catch(Exception ex)
                    {
                        CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
                    }
                });

                // FeedbackRating stays 0 if no button was clicked, but the submit button only
                // becomes visible after a rating click.
                bool Result = await (SubmitFeedback as SubmitFeedbackCommand).SendFeedback(FeedbackRating, FeedbackComment);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (!Result)
                        {
                            // Passing the command lets the retry notice send the same rating and
                            // comment again.
                            NotificationService.ShowNewNotification(NotificationSeverity.Failure,
                                                                    Application.Current.Resources["CouldNotSendFeedback"].ToString(),
                                                                    Application.Current.Resources["TryAgain"].ToString(),
                                                                    SubmitFeedback);
                        }
                        else
                        {
                            NotificationService.ShowNewNotification(NotificationSeverity.Success,
                                                                    Application.Current.Resources["FeedbackSentSuccessfully"].ToString());
                        }
                    }
                    catch(Exception ex)
                    {
                        CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
                    }
                });
            }
            catch(Exception e)
            {
                // async void: this catch is the only place exceptions from the await can be
                // observed.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// This event handler is triggered whenever any of the rating
        /// button is clicked. This handler performs multiple checks
        /// and ensures that only one button maintains active state at any
        /// given time. It also sets the FeedbackRating accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeedbackRating_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each branch sets one rating from 1 (terrible) to 5 (great) and clears the other
                // four, so exactly one button is active.
                if (sender is FeedbackTerribleRatingButton)
                {
                    FeedbackRating = 1;
                    FeedbackTerribleRating.IsActive = true;
                    FeedbackPoorRating.IsActive = false;
                    FeedbackOkayRating.IsActive = false;
                    FeedbackGoodRating.IsActive = false;
                    FeedbackGreatRating.IsActive = false;
                }
                else if (sender is FeedbackPoorRatingButton)
                {
                    FeedbackRating = 2;
                    FeedbackTerribleRating.IsActive = false;
                    FeedbackPoorRating.IsActive = true;
                    FeedbackOkayRating.IsActive = false;
                    FeedbackGoodRating.IsActive = false;
                    FeedbackGreatRating.IsActive = false;
                }
                else if (sender is FeedbackOkayRatingButton)
                {
                    FeedbackRating = 3;
                    FeedbackTerribleRating.IsActive = false;
                    FeedbackPoorRating.IsActive = false;
                    FeedbackOkayRating.IsActive = true;
                    FeedbackGoodRating.IsActive = false;
                    FeedbackGreatRating.IsActive = false;
                }
                else if (sender is FeedbackGoodRatingButton)
                {
                    FeedbackRating = 4;
                    FeedbackTerribleRating.IsActive = false;
                    FeedbackPoorRating.IsActive = false;
                    FeedbackOkayRating.IsActive = false;
                    FeedbackGoodRating.IsActive = true;
                    FeedbackGreatRating.IsActive = false;
                }
                else if (sender is FeedbackGreatRatingButton)
                {
                    FeedbackRating = 5;
                    FeedbackTerribleRating.IsActive = false;
                    FeedbackPoorRating.IsActive = false;
                    FeedbackOkayRating.IsActive = false;
                    FeedbackGoodRating.IsActive = false;
                    FeedbackGreatRating.IsActive = true;
                }

                // Every click reveals the explanation, comment box and submit button; re-clicking
                // only changes the rating.
                RepositionDialog?.Invoke();
                ExplainFeedbackTextBlock.Visibility = Visibility.Visible;
                FeedbackBoxBorder.Visibility = Visibility.Visible;
                SubmitFeedbackButton.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
