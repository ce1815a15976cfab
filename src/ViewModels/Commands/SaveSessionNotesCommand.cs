/*
 * Saves the user's session notes to the server. Execute raises UpdateSessionTitle first and
 * rejects empty or placeholder text with a failure notification. Otherwise it starts an async
 * routine. The routine PUTs the notes, together with session fields from SessionDetails, as JSON.
 * On the UI dispatcher thread it then either shows a failure notification or closes the dialog and
 * shows a success one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Notifications;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class SaveSessionNotesCommand : CommandBase
    {
        /// <summary>
        /// Public readonly field; it is set only by the constructor.
        /// </summary>
        public readonly HttpClientService HttpClientService;
        public event Action CloseDialog;

        private readonly SessionDetails SessionDetails;
        public event Action UpdateSessionTitle;

        public SaveSessionNotesCommand(HttpClientService HttpClientService, SessionDetails SessionDetails)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                this.SessionDetails = SessionDetails;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// The body carries id, digest, notes, title and client_id. All values except the notes are
        /// read from SessionDetails when the call runs, so a title changed by UpdateSessionTitle
        /// handlers is included.
        /// </summary>
        private async Task StartSaveSessionNotesRoutine(String SessionNotesComment)
        {
            String Response;
            try
            {
                Dictionary<String, String> DataDictionary = new Dictionary<String, String>()
                {
                    { "id", SessionDetails.SessionID },
                    { "digest", SessionDetails.SessionNotesDigest },
                    {"notes", SessionNotesComment },
                    { "title", SessionDetails.SessionTitle },
                    { "client_id", SessionDetails.ClientID }
                };

                //Making HTTP Request and Get Response
                Response = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SendSessionNotes, null, DataDictionary, ContentType.Json, HttpMethodType.Put);
                // The reply is handled through Dispatcher.Invoke, so the notification and the
                // CloseDialog handlers run on the UI thread.
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    try
                    {
                        // A new NotificationService is created for each reply; no instance is kept
                        // on the command.
                        NotificationService NotificationService = new NotificationService();
                        //Process the response
                        if (Response.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                            NotificationService.ShowNewNotification(NotificationSeverity.Failure, Application.Current.Resources["CouldNotSaveSessionNotes"].ToString(),
                                Application.Current.Resources["TryAgain"].ToString(), this);
                        else
                        {
                            CloseDialog?.Invoke();
                            // CloseDialog runs before the success notification. The failure branch
                            // passes this command along with the TryAgain text, while the success
                            // branch passes null.
                            NotificationService.ShowNewNotification(NotificationSeverity.Success, Application.Current.Resources["SessionNotesSavedSuccessfully"].ToString(), "", null);
                        }

                    }
                    catch (Exception Ex)
                    {
                        CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                    }
                }));
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                string SessionNotesComment = parameter as string;
                // Raised before validation, so it fires even when the notes are then rejected as
                // empty.
                UpdateSessionTitle?.Invoke();

                //check if session notes field is empty
                if (SessionNotesComment.Equals(Application.Current.Resources["SessionNotesBoxPlaceholder"].ToString()) || string.IsNullOrEmpty(SessionNotesComment))
                {
                    NotificationService NotificationService = new NotificationService();
                    NotificationService.ShowNewNotification(NotificationSeverity.Failure, "Session notes field is empty", "", null);
                    return;
                }
                // The save is not awaited, so Execute returns at once. Failures inside the routine
                // go to its own catch blocks.
                StartSaveSessionNotesRoutine(SessionNotesComment);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
