/*
 * Validates an email address given as the command parameter and, if it passes, posts an invite
 * request through HttpClientService. An invalid address raises InvalidEmail and stops there. A
 * valid one starts CustomerInviteRoutine without awaiting it, and that routine reports the result
 * on the UI thread, raising CustomerInviteInitiated on success. MailService is created in the
 * constructor rather than passed in, and is used only for the validity check.
 */
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.Services.Mail;
using ViewerUI.Services.Notifications;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WindowsAccess = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public class InviteCustomerViaEmailSendInviteCommand : CommandBase
    {
        #region "Variables"

        private readonly HttpClientService HttpClientService;

        private IMailService MailService { get; set; }

        public event Action? CustomerInviteInitiated;

        public event Action? InvalidEmail;

        #endregion

        #region "Constructors"

        public InviteCustomerViaEmailSendInviteCommand(HttpClientService HttpClientService)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                MailService = new MailService();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region "User-Defined Methods"

        /// <summary>
        /// Delegates to MailService.IsEmailValid; an exception goes to the crash handler and is
        /// then treated as invalid, so Execute raises InvalidEmail.
        /// </summary>
        public bool CheckEmailValidity(string EmailID)
        {
            try
            {
                if (MailService.IsEmailValid(EmailID))
                    return true;

                return false;
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
                return false;
            }//catch
        }

        private async Task CustomerInviteRoutine(string EmailID)
        {
            try
            {
                // The request carries the address and a fixed src value of activex, sent as plain
                // text content.
                var KeyValueParam = new Dictionary<string, string> { { "emailId", EmailID }, { "src", "activex" } };
                var Response = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.InviteCustomer, KeyValueParam, null, ContentType.PlainText, HttpMethodType.Post);

                // The code after the await may resume off the UI thread, so the notification and
                // the CustomerInviteInitiated handlers run synchronously on the dispatcher.
                WindowsAccess.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var NotificationService = new NotificationService();

                        // Any reply other than the APIRequestFailed resource text counts as
                        // success.
                        if (Response.Equals(WindowsAccess.Application.Current.Resources["APIRequestFailed"].ToString()))
                        {
                            NotificationService.ShowNewNotification(NotificationSeverity.Failure, WindowsAccess.Application.Current.Resources["CustomerInviteFailed"].ToString()!);
                        }//if
                        else
                        {
                            CustomerInviteInitiated?.Invoke();
                            NotificationService.ShowNewNotification(NotificationSeverity.Info, WindowsAccess.Application.Current.Resources["InviteCustomerInitiated"].ToString()!);
                        }//else
                    }//try
                    catch (Exception ex)
                    {
                        CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
                    }//catch
                });
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region"CommandBase Members"

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("InviteCustomerViaEmailSendInviteCommand clicked");
                // A non-string parameter becomes null and is passed to the validity check as such.
                if (!CheckEmailValidity(parameter as string))
                {
                    InvalidEmail?.Invoke();
                    return;
                }//if

                // Not awaited: Execute returns once the request has started, and the routine's own
                // try blocks handle its errors, since nothing observes the returned task.
                CustomerInviteRoutine(parameter as string);
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion
    }
}
