/*
 * Saves a screenshot bitmap that arrives as the command parameter. The user picks a path in a
 * WinForms SaveFileDialog. The chosen filter decides between JPEG and PNG, and success raises
 * SaveSuccess and shows a notification. Cancelling only logs. An exception goes to the crash
 * handler and then shows a failure notification.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ViewerUI.Services.Notifications;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class ScreenShotSaveAsCommand : CommandBase
    {
        public event Action SaveSuccess;

        /// <summary>
        /// Shows a notification and logs the same message. It always returns true, even after a
        /// caught error, because the bool exists only to fit the Func delegate used in Execute.
        /// </summary>
        private bool ShowNotification(NotificationSeverity NotificationSeverity, string Message)
        {
            try
            {
                NotificationService SaveSuccess = new NotificationService();
                SaveSuccess.ShowNewNotification(NotificationSeverity, Message, "", null);
                Services.Logging.Logger.Info(Message);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return true;
        }
        public override void Execute(object parameter)
        {
            // The delegate is created outside the try, so the catch block can still use it to
            // report a failure.
            Func<NotificationSeverity, string, bool> ShowNotificationAction = ShowNotification;
            try
            {
                Services.Logging.Logger.Info("Saving screenshot");
                
                System.Drawing.Bitmap image = parameter as System.Drawing.Bitmap;
                using SaveFileDialog saveFileDialog = new SaveFileDialog();
                // Filter entries are numbered from 1 in FilterIndex, so JPEG is 1 and PNG is 2.
                saveFileDialog.Filter = "JPEG Image|*.jpg|PNG Image|*.png";
                // Hyphens stand in for the time separators because colons are not allowed in
                // Windows file names.
                string fileName = "NorlaRo " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                saveFileDialog.FileName = fileName;
                saveFileDialog.Title = "Save Screenshot - " + fileName;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    ImageFormat imageFormat = ImageFormat.Jpeg;
                    // Only index 2 switches to PNG; any other index keeps JPEG, even if the typed
                    // name ends in .png.
                    if (saveFileDialog.FilterIndex == 2)
                        imageFormat = ImageFormat.Png;

                    image.Save(saveFileDialog.FileName, imageFormat);

                    // display notification
                    SaveSuccess?.Invoke();
                    ShowNotificationAction(NotificationSeverity.Success, "Screenshot saved successfully!");
                }
                else
                    Services.Logging.Logger.Info("Screenshot cancelled in SaveFileDialog");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                // The crash handler runs first, then the user gets the failure notification.
                ShowNotificationAction(NotificationSeverity.Failure, "Screenshot save failed!");
            }
        }
    }
}
