/*
 * Shows the session summary and swaps the feedback button for a thank-you message once feedback is
 * sent. On Loaded the view takes its view model from DataContext and subscribes to the
 * FeedbackSentSuccessfully event of its LeaveFeedback command, cast to LeaveFeedbackCommand. The
 * handler unsubscribes itself, so it reacts once, and then changes visibility on the UI thread.
 * Exceptions here are logged as fatal with stack trace and message instead of going to the crash
 * handler.
 */
namespace ViewerUI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ViewerUI.Services.Logging;
    using ViewerUI.ViewModels;
    using ViewerUI.ViewModels.Commands;

    /// <summary>
    /// Interaction logic for SessionSummaryView.xaml
    /// </summary>
    public partial class SessionSummaryView : UserControl
    {
        private SessionSummaryViewModel SessionSummaryViewModel { get; set; }

        public SessionSummaryView()
        {
            try
            {
                this.InitializeComponent();
                this.Loaded += this.SessionSummaryView_Loaded;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void SessionSummaryView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SessionSummaryViewModel = this.DataContext as SessionSummaryViewModel;
                (this.SessionSummaryViewModel.LeaveFeedback as LeaveFeedbackCommand).FeedbackSentSuccessfully += this.LeaveFeedbackCommand_FeedbackSentSuccessfully;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        private void LeaveFeedbackCommand_FeedbackSentSuccessfully()
        {
            try
            {
                (this.SessionSummaryViewModel.LeaveFeedback as LeaveFeedbackCommand).FeedbackSentSuccessfully -= this.LeaveFeedbackCommand_FeedbackSentSuccessfully;
                // Invoke runs the lambda on the application's dispatcher thread and blocks until
                // it finishes, so the controls are changed on the UI thread whichever thread
                // raised the event.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        this.LeaveFeedbackButton.Visibility = Visibility.Collapsed;
                        this.ThanksForFeedbackMessage.Visibility = Visibility.Visible;
                    }
                    catch (Exception ex)
                    {
                        Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
    }
}
