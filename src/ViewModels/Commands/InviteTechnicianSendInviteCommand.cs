/*
 * Checks an email address typed by the user and, if it is valid, posts a technician invite to the
 * server. The address arrives as the command parameter. The mail service checks it, and an invalid
 * address ends the run by raising InvalidEmail. A valid one goes to an async routine that makes
 * the HTTP request and raises one of two result events on the UI dispatcher thread. Subscribers
 * learn the outcome only through these three events.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using ViewerUI.Services.Mail;
using ViewerUI.Services.HttpClient;
using System.Windows;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class InviteTechnicianSendInviteCommand : CommandBase
    {
        IMailService MailService { get; set; }

        private readonly HttpClientService HttpClientService;
        /// <summary>
        /// Raised on the UI thread when the server reply is anything other than the
        /// APIRequestFailed resource text.
        /// </summary>
        public event Action TechnicianInviteInitiated;
        public event Action InvalidEmail;
        /// <summary>
        /// Raised on the UI thread when the reply equals the APIRequestFailed resource text.
        /// </summary>
        public event Action TechnicianInviteFailed;

        public InviteTechnicianSendInviteCommand(HttpClientService HttpClientService)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                MailService = new MailService();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Returns the mail service's verdict on the address. If the check throws, the crash
        /// handler is called and the address counts as invalid.
        /// </summary>
        public bool CheckEmailValidity(String EmailID)
        {
            try
            {
                if (MailService.IsEmailValid(EmailID))
                    return true;
                else
                    return false;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                return false;
            }
        }

        /// <summary>
        /// Sends the address as the single "email" entry of the data dictionary in a plain-text
        /// POST. It then compares the reply text with the APIRequestFailed resource to choose the
        /// event.
        /// </summary>
        private async Task InviteTechnicianRoutine(String EmailID)
        {
            String Response;
            try
            {
                Dictionary<String, String> DataDictionary = new Dictionary<string, string>()
                {
                    {"email" ,EmailID },
                };

                //Making HTTP Request and Get Response
                Response = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.InviteTechnician, DataDictionary, null, ContentType.PlainText, HttpMethodType.Post);
                // The events are raised through Dispatcher.Invoke, so subscribers that touch WPF
                // controls run on the UI thread, whichever thread the await resumed on.
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    try
                    {
                        //Process the response
                        if (Response.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                            TechnicianInviteFailed?.Invoke();
                        else
                        {
                            TechnicianInviteInitiated?.Invoke();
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
                Services.Logging.Logger.Info("InviteTechnicianSendInviteCommand clicked");

                // A parameter that is not a string reaches the check as null through the as cast.
                if (!CheckEmailValidity(parameter as string))
                {
                    InvalidEmail?.Invoke();
                    return;
                }

                // The task is not awaited, so Execute returns before the request completes. Errors
                // inside the routine go to its own catch blocks, not to the one below.
                InviteTechnicianRoutine(parameter as string);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
