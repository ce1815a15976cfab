/*
 * Copies a string given as the command parameter to the clipboard through ClipboardService. On
 * success it raises CopySuccess and shows a link or text message, and on failure it shows the
 * CopyFailed resource text; each message is also logged.
 */
using ViewerUI.Services.ClipBoard;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Notifications;
using System;
using WindowsAccess = System.Windows;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class CopyTextToClipboardCommand : CommandBase
    {
        public event Action? CopySuccess;

        #region "User-Defined Methods"

        /// <summary>
        /// Returns true on every path only so it can be assigned to a Func delegate; the result
        /// carries no status.
        /// </summary>
        private bool ShowNotification(NotificationSeverity NotificationSeverity, string Message)
        {
            try
            {
                var NotificationService = new NotificationService();
                NotificationService.ShowNewNotification(NotificationSeverity, Message);

                Logger.Info(Message);
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
            return true;
        }

        #endregion "User-Defined Methods"

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("CopyTextToClipboardCommand clicked: ");
                Func<NotificationSeverity, string, bool> ShowNotif = ShowNotification;
                // A non-string parameter becomes null before it reaches ClipboardService.
                if (new ClipboardService().CopyTextToClipboard(parameter as string))
                {
                    CopySuccess?.Invoke();
                    // A plain prefix test: text beginning with https gets the link message, and
                    // any other copied text gets the text message.
                    if ((parameter as string)!.StartsWith("https"))
                        ShowNotif(NotificationSeverity.Success, "Copied Link To Clipboard");
                    else
                        ShowNotif(NotificationSeverity.Success, "Copied Text To Clipboard");
                }
                else
                {
                    ShowNotif(NotificationSeverity.Failure, WindowsAccess.Application.Current.Resources["CopyFailed"].ToString()!);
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
