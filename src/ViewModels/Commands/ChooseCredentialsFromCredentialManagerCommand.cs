/*
 * Fetches credentials for the current session over HTTP when the viewer has control, and hands the
 * raw response to whoever subscribes to ParseCredentialDetails. Without control it brings up a
 * single ControlRestriction window wired to the RequestControl command instead. A response
 * matching the APIRequestFailed resource text is shown as a failure notification rather than
 * raised, and any exception goes to the crash handler with RelaunchNewUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.Services.Notifications;
using ViewerUI.Dialogs;

namespace ViewerUI.ViewModels.Commands
{
    public class ChooseCredentialsFromCredentialManagerCommand : CommandBase
    {
        /// <summary>
        /// Carries the unparsed response body; with no subscriber attached, the fetched credentials
        /// are dropped.
        /// </summary>
        public event EventHandler<string> ParseCredentialDetails;
        public readonly HttpClientService HttpClientService;
        readonly SessionDetails SessionDetails;
        readonly ViewerPermissions ViewerPermissions;
        /// <summary>
        /// Passed on to the ControlRestriction window; this class never executes it itself.
        /// </summary>
        readonly CommandBase RequestControl;

        public ChooseCredentialsFromCredentialManagerCommand(HttpClientService HttpClientService, SessionDetails SessionDetails, 
            ViewerPermissions ViewerPermissions, CommandBase RequestControl)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                this.SessionDetails = SessionDetails;
                this.ViewerPermissions = ViewerPermissions;
                this.RequestControl = RequestControl;
            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void ShowControlRestrictionDialog()
        {
            try
            {
                // Reuses an open ControlRestriction window, the first one found, instead of
                // stacking a second one; a new window is owned by the main window.
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                }
                else
                {
                    new ControlRestriction(RequestControl) { Owner = Application.Current.MainWindow }.Show();
                }

            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Declared async void to override Execute; because the await sits inside the try,
        /// exceptions thrown by the request also reach the crash handler.
        /// </summary>
        public override async void Execute(object parameter)
        {
            try
            {
                Logger.Info("Choose credentials from credential manager clicked");
                if (ViewerPermissions.CheckIfControlAvailable())
                {
                    // The only query parameter is the session's AutoLogonPublicKey, sent under the
                    // key public_key.
                    Dictionary<string, string> QueryParameter = new Dictionary<string, string>()
                {
                    { "public_key" , SessionDetails.AutoLogonPublicKey}
                };
                    string ReturnedResponse = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.GetCredentialsFromCredentialManager, QueryParameter, null, ContentType.Json,
                            HttpMethodType.Get);

                    NotificationService NotificationService = new NotificationService();
                    // Failure is signalled by the response text itself, so it is compared against
                    // the APIRequestFailed resource; a null response would throw here and go to
                    // the crash handler.
                    if (ReturnedResponse.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                    {
                        // Passes this command, together with the TryAgain label, as the
                        // notification's last argument.
                        NotificationService.ShowNewNotification(NotificationSeverity.Failure, Application.Current.Resources["UnableToGetCredentialsFromCredentialManager"].ToString(), Application.Current.Resources["TryAgain"].ToString(), this);
                    }
                    else
                    {
                        ParseCredentialDetails?.Invoke(this, ReturnedResponse);
                    }
                }
                else
                {
                    ShowControlRestrictionDialog();
                }
            }
            catch (Exception ex)
            {
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
