/*
 * Copies a bitmap given as the command parameter to the clipboard through ClipboardService, raises
 * CopySuccess when that succeeds, and shows and logs a success or failure notification.
 */
using ViewerUI.Services.ClipBoard;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Notifications;
using System;
using System.Drawing;
using WindowsAccess = System.Windows;
using ViewerUI.Services.Logging;

namespace ViewerUI.ViewModels.Commands
{
    public class CopyImageToClipboardCommand : CommandBase
    {
        public event Action? CopySuccess;

        #region "User-Defined Methods"

        /// <summary>
        /// Shows a notification and logs the same message at Info level; it returns true on every
        /// path only so it fits the Func delegate used in Execute, and the result carries no
        /// status.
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
                Logger.Info("CopyImageToClipboardCommand clicked: ");
                Func<NotificationSeverity, string, bool> ShowNotif = ShowNotification;
                // A parameter that is not a Bitmap reaches ClipboardService as null, and the
                // service's boolean result alone picks the branch.
                if (new ClipboardService().CopyImageToClipboard(parameter as Bitmap))
                {
                    CopySuccess?.Invoke();
                    ShowNotif(NotificationSeverity.Success, "Copied Image To Clipboard");
                }
                else
                {
                    // The failure text comes from the CopyFailed application resource, while the
                    // success text is fixed in code.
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
