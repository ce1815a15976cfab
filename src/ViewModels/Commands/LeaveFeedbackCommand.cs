/*
 * Opens the leave-feedback dialog or reuses an open one, and forwards the dialog's
 * FeedbackSentSuccessfully as this command's own event. The LeaveFeedback field remembers the
 * dialog last found or created, and the handler uses it to unsubscribe. As a result, the
 * subscription made for a new dialog is removed after its first success.
 */
using ViewerUI.Dialogs;
using ViewerUI.Services.CrashHandler;
using System;
using System.Linq;
using WindowsAccess = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public class LeaveFeedbackCommand : CommandBase
    {
        #region "Variables"

        private readonly CommandBase SubmitFeedback;

        public event Action? FeedbackSentSuccessfully;

        /// <summary>
        /// Last dialog found or created by Execute; the handler reads it to remove its
        /// subscription.
        /// </summary>
        private LeaveFeedback? LeaveFeedback;

        #endregion

        public LeaveFeedbackCommand(CommandBase SubmitFeedback)
        {
            try
            {
                this.SubmitFeedback = SubmitFeedback;
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }//LeaveFeedbackCommand

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                // An existing dialog is repositioned, shown again in case it was hidden, and
                // activated; it is not subscribed a second time, so its handler count stays at
                // one.
                if (WindowsAccess.Application.Current.Windows.OfType<LeaveFeedback>().Any())
                {
                    LeaveFeedback = WindowsAccess.Application.Current.Windows.OfType<LeaveFeedback>().First();
                    LeaveFeedback.PositionDialog();
                    LeaveFeedback.Show();
                    LeaveFeedback.Activate();
                }//if

                //Open New Window if not already open
                else
                {
                    LeaveFeedback = new LeaveFeedback(SubmitFeedback)
                    {
                        Owner = WindowsAccess.Application.Current.MainWindow
                    };

                    LeaveFeedback.Show();

                    //Subscribe to the event, once for each dialog
                    LeaveFeedback.FeedbackSentSuccessfully += LeaveFeedback_FeedbackSentSuccessfully;
                }//else
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Unsubscribes first so that each dialog's subscription fires only once.
        /// </summary>
        private void LeaveFeedback_FeedbackSentSuccessfully()
        {
            try
            {
                //Unsubscribe to the event
                LeaveFeedback!.FeedbackSentSuccessfully -= LeaveFeedback_FeedbackSentSuccessfully;
                // Once unsubscribed, a later success from the same dialog no longer reaches
                // FeedbackSentSuccessfully.
                FeedbackSentSuccessfully?.Invoke();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion
    }
}
