/*
 * Sends session feedback to the feedback API. Execute sends nothing itself: it starts a new thread
 * that raises GetFeedbackDetails, and SendFeedback is what builds and posts the request from a
 * rating and a comment. On success SendFeedback raises CloseLeaveFeedbackDialog and returns true.
 * Failures return false, and exceptions here are logged as fatal rather than sent to the crash
 * handler.
 */
using ViewerUI.Models;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WindowsAccess = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public class SubmitFeedbackCommand : CommandBase
    {
        #region"Variables"

        public event Action? CloseLeaveFeedbackDialog;

        public event Action? GetFeedbackDetails;

        private readonly HttpClientService HttpClientService;

        private readonly SessionDetails SessionDetails;

        private readonly AgentDetails AgentDetails;

        #endregion

        #region"Constructors"
        public SubmitFeedbackCommand(HttpClientService HttpClientService, SessionDetails SessionDetails, AgentDetails AgentDetails)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                this.SessionDetails = SessionDetails;
                this.AgentDetails = AgentDetails;
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region"User-Defined Methods"

        /// <summary>
        /// Builds a title from the session type and rating, a JSON string of client details, and a
        /// plain-text POST. For example, rating 4 in an unattended session gives the title
        /// Unattended session feedback - Session rating: 4/5. The rating is written as given, with
        /// no range check.
        /// </summary>
        public async Task<bool> SendFeedback(int FeedbackRating, string FeedbackComment)
        {
            try
            {
                string FeedbackTitle;

                if (SessionDetails.IsSessionURS)
                {
                    FeedbackTitle = "Unattended session feedback - Session rating: " + FeedbackRating.ToString() + "/5";
                }//if
                else
                {
                    FeedbackTitle = "On-demand session feedback - Session rating: " + FeedbackRating.ToString() + "/5";
                }//else

                var ClientInfo = new Dictionary<string, string>
                {
                    { "viewer_type", "ACTIVEX VIEWER" },
                    { "version", "2.0" },
                    { "agent_type", AgentDetails.AgentType }
                };

                // Formatting.None gives compact JSON, which travels as a plain string value in
                // additionalInfo rather than as a nested object.
                var ClientInfoSerialized = JsonConvert.SerializeObject(ClientInfo, Formatting.None);

                var KeyValueParam = new Dictionary<string, string>
                {
                    { "subject", FeedbackTitle },
                    { "type", "feedback" },
                    { "comment", FeedbackComment },
                    { "clientType", "Viewer Type : ACTIVEX VIEWER 2.0" },
                    { "additionalInfo", ClientInfoSerialized }
                };

                var SendFeedbackResponse = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SendFeedback, KeyValueParam, null, ContentType.PlainText, HttpMethodType.Post);
                // Only the APIRequestFailed resource text counts as failure, and
                // CloseLeaveFeedbackDialog is raised before true is returned.
                if (!SendFeedbackResponse.Equals(WindowsAccess.Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    CloseLeaveFeedbackDialog?.Invoke();
                    return true;
                }//if

                return false;
            }//try

            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace?.ToString() + "\nErrorMessage: " + ex.Message);
                return false;
            }//catch
        }

        private void StartSubmitFeedbackRoutine()
        {
            try
            {
                // Handler exceptions are caught and logged on the worker thread; an unhandled
                // exception on that thread would end the process.
                GetFeedbackDetails?.Invoke();
            }//try
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace?.ToString() + "\nErrorMessage: " + ex.Message);
            }//catch
        }

        #endregion

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                // GetFeedbackDetails handlers run on this new thread, not the UI thread, and
                // Execute returns before they finish.
                var MyThread = new Thread(new ThreadStart(StartSubmitFeedbackRoutine));
                MyThread.Start();
            }//try
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace?.ToString() + "\nErrorMessage: " + ex.Message);
            }//catch
        }

        #endregion CommandBase Members
    }
}
