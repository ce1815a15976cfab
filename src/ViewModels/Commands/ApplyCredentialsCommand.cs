/*
 * Turns a credential name and password entered in the viewer into an encrypted credentials message
 * for the rendering engine, and can also save the plain credentials through an HTTP call.
 * SetCredentialNameAndPassword stores the input and splits it into UserName and DomainName, and
 * Execute reads those properties later, so that call must come first. Execute checks control
 * permission, then posts the user name, password and the session's auto-logon public key to the
 * encryption API. It parses the returned JSON, then formats and sends the message through the
 * formatter and ChauffeurToRenderingEngine. Failures show a notification, and exceptions go to the
 * crash handler with a UI relaunch argument.
 */
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Resources;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.Services.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WindowsAccess = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public class ApplyCredentialsCommand : CommandBase
    {
        #region "Variables"

        /// <summary>
        /// Raised after a credentials message has been handed to the rendering engine, by Execute
        /// or by SendEncryptedCredentialsToAgent; it is not raised when encryption fails or control
        /// is unavailable.
        /// </summary>
        public event Action? ApplyingCredentials;

        /// <summary>
        /// Raw name as entered; UserName and DomainName are derived from it by
        /// ParseUserNameAndDomainNameFromCredentialName, so setting this property directly leaves
        /// them unchanged until SetCredentialNameAndPassword is used.
        /// </summary>
        public string? CredentialName { get; set; }

        public string? UserName { get; set; }

        public string? DomainName { get; set; }

        /// <summary>
        /// Plain password, sent as given both to the encryption API and to the save request.
        /// </summary>
        public string? Password { get; set; }

        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly ViewerPermissions ViewerPermissions;

        /// <summary>
        /// Handed to the ControlRestriction dialog when the viewer lacks control permission.
        /// </summary>
        private readonly CommandBase RequestControl;

        private readonly HttpClientService HttpClientService;

        /// <summary>
        /// Supplies AutoLogonPublicKey for the encryption request in Execute.
        /// </summary>
        private readonly SessionDetails SessionDetails;

        #endregion "Variables"

        #region "User-Defined Methods"

        public ApplyCredentialsCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            CommToRenderingEngineFormatter CommToRenderingEngineFormatter,
            ViewerPermissions ViewerPermissions,
            CommandBase RequestControl,
            HttpClientService HttpClientService,
            SessionDetails SessionDetails)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
                this.RequestControl = RequestControl;
                this.HttpClientService = HttpClientService;
                this.SessionDetails = SessionDetails;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Keeps at most one ControlRestriction window open through this method: an open one is
        /// brought to the front, otherwise a new one is shown non-modally, so the caller is not
        /// blocked.
        /// </summary>
        private void ShowControlRestrictionDialog()
        {
            try
            {
                if (WindowsAccess.Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    //Focus Instead of opening New Window
                    WindowsAccess.Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                }
                //Open New Window if not already open
                else
                {
                    // Owning the dialog to the main window keeps it above that window and closes
                    // it together with it.
                    var ControlRestrictionDialog = new ControlRestriction(RequestControl)
                    {
                        Owner = WindowsAccess.Application.Current.MainWindow
                    };//ControlRestrictionDialog
                    ControlRestrictionDialog.Show();
                }//else
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        /// <summary>
        /// Splits CredentialName into DomainName and UserName, and a backslash takes priority over
        /// an at sign, so corp\bob@x gives DomainName corp and UserName bob@x. A null
        /// CredentialName throws at the first IndexOf and ends in the crash handler.
        /// </summary>
        private void ParseUserNameAndDomainNameFromCredentialName()
        {
            try
            {
                var BackSlashIndex = CredentialName!.IndexOf('\\');
                var AtTheRateIndex = CredentialName.IndexOf('@');

                // The split is at the first backslash: corp\bob gives DomainName corp and UserName
                // bob, and a leading backslash gives an empty domain.
                if (BackSlashIndex >= 0)
                {
                    DomainName = CredentialName.Substring(0, BackSlashIndex);
                    UserName = CredentialName.Substring(BackSlashIndex + 1);
                }
                else if (AtTheRateIndex >= 0)
                {
                    // A user principal name: "bob@corp" gives UserName "bob" and DomainName
                    // "corp".
                    UserName = CredentialName.Substring(0, AtTheRateIndex);
                    DomainName = CredentialName.Substring(AtTheRateIndex + 1);
                }
                else
                {
                    // No domain: one left from an earlier credential name does not carry over.
                    DomainName = null;
                    UserName = CredentialName;
                }
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        /// <summary>
        /// Stores both values and reparses at once, so UserName and DomainName match the latest
        /// CredentialName when Execute runs.
        /// </summary>
        public void SetCredentialNameAndPassword(string? CredentialName, string? Password)
        {
            try
            {
                this.CredentialName = CredentialName;
                this.Password = Password;

                ParseUserNameAndDomainNameFromCredentialName();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        /// <summary>
        /// Reads the encryption API reply, expected as an object whose representation member holds
        /// user_name, password and public_key strings. Each missing key is logged and leaves its
        /// output empty, so callers test the lengths rather than a status.
        /// </summary>
        private void ParseEncryptCredentialsAPIResponse(string EncryptCredentialsAPIResponse, out string EncryptedUserName, out string EncryptedPassword, out string ViewerPublicKey)
        {
            try
            {
                // Every output defaults to empty first, so a missing key or a missing
                // representation still yields assigned values.
                EncryptedUserName = string.Empty;
                EncryptedPassword = string.Empty;
                ViewerPublicKey = string.Empty;
                var JsonObject = Newtonsoft.Json.Linq.JObject.Parse(EncryptCredentialsAPIResponse);

                if (JsonObject!.ContainsKey("representation"))
                {
                    var RepresentationObject = JsonObject.GetValue("representation")!.ToObject<Newtonsoft.Json.Linq.JObject>();

                    if (RepresentationObject!.ContainsKey("user_name"))
                        EncryptedUserName = RepresentationObject.GetValue("user_name")!.ToObject<string>()!;
                    else
                        Logger.Error("user_name key not available in representation of EncryptCredentialsAPIResponse");

                    if (RepresentationObject!.ContainsKey("password"))
                        EncryptedPassword = RepresentationObject.GetValue("password")!.ToObject<string>()!;
                    else
                        Logger.Error("password key not available in representation of EncryptCredentialsAPIResponse");

                    if (RepresentationObject!.ContainsKey("public_key"))
                        ViewerPublicKey = RepresentationObject.GetValue("public_key")!.ToObject<string>()!;
                    else
                        Logger.Error("public_key not available in representation of EncryptCredentialsAPIResponse");
                }
                else
                {
                    Logger.Error("representation key not available in EncryptCredentialsAPIResponse");
                }
            }//try
            catch (Exception ex)
            {
                // Out parameters must be assigned on this path too, and resetting all three drops
                // any values read before the failure, so Execute sees the all-empty case and
                // notifies the user.
                EncryptedUserName = string.Empty;
                EncryptedPassword = string.Empty;
                ViewerPublicKey = string.Empty;
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        /// <summary>
        /// Builds and sends the same message as the end of Execute from already encrypted values,
        /// without the permission check or the encryption request.
        /// </summary>
        public void SendEncryptedCredentialsToAgent(string? DomainName, string? EncryptedUserName, string? EncryptedPassword, string? ViewerPublicKey)
        {
            try
            {
                // The first call wraps the service-mode credentials code and message with the four
                // values, and FormSendDataProtocol then frames that result as an
                // EnterAdminCredentials event, so the order of the two calls is fixed.
                var CommData = CommToRenderingEngineFormatter.FormEnterAdminCredentialsRequestProtocol(ProtocolDefinitions.CMD_REQUEST_CODE_SERVICEMODE_VIEWERCREDS, ProtocolDefinitions.CMD_REQUEST_MESSAGE_SERVICEMODE_VIEWERCREDS, DomainName, EncryptedUserName, EncryptedPassword, ViewerPublicKey);
                var ProtocolString = CommToRenderingEngineFormatter.FormSendDataProtocol(Services.Communication.Formatter.UIEventsToRenderingEngine.EnterAdminCredentials, CommData);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ProtocolString);
                ApplyingCredentials?.Invoke();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion "User-Defined Methods"

        #region CommandBase Members

        /// <summary>
        /// Runs as async void, so the caller gets control back at the HTTP await; the whole body
        /// sits inside try so exceptions thrown after the await are still caught here.
        /// </summary>
        public override async void Execute(object parameter)
        {
            try
            {
                Logger.Info("Apply credentials clicked");
                // Without control permission nothing is encrypted or sent, and the restriction
                // dialog is shown instead.
                if (ViewerPermissions.CheckIfControlAvailable())
                {
                    // Only the user name and password go to encryption, with the session's
                    // auto-logon public key; DomainName is not sent here and enters the message
                    // unencrypted.
                    var KeyValueParam = new Dictionary<string, string> { { "username", UserName! }, { "password", Password! }, { "public_key", SessionDetails.AutoLogonPublicKey } };
                    var EncryptCredentialsAPIResponse = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.EncryptCredentials, null, KeyValueParam, ContentType.Json, HttpMethodType.Post);

                    var NotificationService = new NotificationService();

                    // The reply is compared with the APIRequestFailed resource text, which this
                    // code treats as the failure marker; on a match the user is notified and this
                    // command is passed along with the TryAgain label.
                    if (EncryptCredentialsAPIResponse.Equals(WindowsAccess.Application.Current.Resources["APIRequestFailed"].ToString()))
                    {
                        NotificationService.ShowNewNotification(NotificationSeverity.Failure, WindowsAccess.Application.Current.Resources["UnableToEncryptAdminCredentials"].ToString()!, WindowsAccess.Application.Current.Resources["TryAgain"].ToString()!, this);
                        return;
                    }

                    string EncryptedUserName;
                    string EncryptedPassword;
                    string ViewerPublicKey;
                    ParseEncryptCredentialsAPIResponse(EncryptCredentialsAPIResponse, out EncryptedUserName, out EncryptedPassword, out ViewerPublicKey);

                    // Fails only when all three values are empty, as when representation is
                    // missing or parsing threw; if just one key was missing, the message is still
                    // sent with that value empty.
                    if (EncryptedUserName.Length == 0 && EncryptedPassword.Length == 0 && ViewerPublicKey.Length == 0)
                    {
                        NotificationService.ShowNewNotification(NotificationSeverity.Failure, WindowsAccess.Application.Current.Resources["UnableToEncryptAdminCredentials"].ToString()!, WindowsAccess.Application.Current.Resources["TryAgain"].ToString()!, this);
                        return;
                    }

                    var CommData = CommToRenderingEngineFormatter.FormEnterAdminCredentialsRequestProtocol(ProtocolDefinitions.CMD_REQUEST_CODE_SERVICEMODE_VIEWERCREDS, ProtocolDefinitions.CMD_REQUEST_MESSAGE_SERVICEMODE_VIEWERCREDS, DomainName, EncryptedUserName, EncryptedPassword, ViewerPublicKey);
                    var ProtocolString = CommToRenderingEngineFormatter.FormSendDataProtocol(Services.Communication.Formatter.UIEventsToRenderingEngine.EnterAdminCredentials, CommData);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ProtocolString);
                    ApplyingCredentials?.Invoke();
                }//if
                else
                {
                    ShowControlRestrictionDialog();
                }//else
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        /// <summary>
        /// Posts the plain user name, password and domain to the save API and reports the outcome
        /// as a notification. credential_name reuses UserName, so for corp\bob it is bob, and
        /// domain_name is null when the name had no separator. Returns a Task so a caller can await
        /// the whole exchange.
        /// </summary>
        public async Task SaveCredentialsToCredentialManager()
        {
            try
            {
                var KeyValueParam = new Dictionary<string, string> { { "username", UserName! }, { "password", Password! }, { "credential_name", UserName! }, { "domain_name", DomainName! } };
                var SaveCredentialsResponse = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SaveCredentialsToCredentialManager, KeyValueParam, null, ContentType.Json, HttpMethodType.Post);

                var NotificationService = new NotificationService();

                // Same failure marker test as Execute; any other reply, even an empty one, counts
                // as success.
                if (SaveCredentialsResponse.Equals(WindowsAccess.Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    NotificationService.ShowNewNotification(NotificationSeverity.Failure, WindowsAccess.Application.Current.Resources["UnableToSaveCredentialsToCredentialManager"].ToString()!, string.Empty);
                    return;
                }
                else
                {
                    NotificationService.ShowNewNotification(NotificationSeverity.Success, WindowsAccess.Application.Current.Resources["SuccessfullySavedCredentialsToCredentialManager"].ToString()!, string.Empty);
                }
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
