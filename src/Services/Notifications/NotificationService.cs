/*
 * Shows toast-style Notification windows one at a time, owned by the main window, with an icon
 * chosen from application resources by severity. ShowNewNotification closes every open
 * Notification before creating the new one, then shows it without blocking. Resource lookups use
 * "as", so a missing resource or one of the wrong type yields a null icon instead of an exception.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ViewerUI.Dialogs;
using ViewerUI.ViewModels.Commands;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;


namespace ViewerUI.Services.Notifications
{
    public class NotificationService
    {
        /// <summary>
        /// Maps each severity to a DrawingImage resource key; unknown values and exceptions both
        /// fall back to the info icon.
        /// </summary>
        private DrawingImage GetNotificationSeverityIcon(NotificationSeverity NotificationSeverity)
        {
            try
            {
                switch (NotificationSeverity)
                {
                    case NotificationSeverity.Info:
                        return Application.Current.Resources["InfoNotificationDrawingImage"] as DrawingImage;
                    case NotificationSeverity.Warning:
                        return Application.Current.Resources["WarningNotificationDrawingImage"] as DrawingImage;
                    case NotificationSeverity.Success:
                        return Application.Current.Resources["SuccessNotificationDrawingImage"] as DrawingImage;
                    case NotificationSeverity.Failure:
                        return Application.Current.Resources["FailureNotificationDrawingImage"] as DrawingImage;
                    default:
                        Logger.Error($"Unhandled NotificationSeverity level Error: {NotificationSeverity}");
                        return Application.Current.Resources["InfoNotificationDrawingImage"] as DrawingImage;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                return Application.Current.Resources["InfoNotificationDrawingImage"] as DrawingImage;
            }
        }

        /// <summary>
        /// The hyperlink text and command are optional; their defaults, an empty string and null,
        /// are passed to Notification as they are.
        /// </summary>
        public void ShowNewNotification(NotificationSeverity NotificationSeverity, string NotificationMessage, string HyperlinkMessage = "", CommandBase HyperlinkCommand = null)
        {
            try
            {
                // Closing the existing windows first keeps at most one notification on screen.
                if (Application.Current.Windows.OfType<Notification>().Any())
                {
                    foreach (Notification Window in Application.Current.Windows.OfType<Notification>())
                    {
                        Window.Close();
                    }
                }

                DrawingImage DrawingImage = GetNotificationSeverityIcon(NotificationSeverity);

                Logger.Info($"Showing new notification: {NotificationMessage}");
                // Making the main window the owner keeps the notification above it and closes it
                // when the main window closes.
                var Notification = new Notification(DrawingImage, NotificationMessage, HyperlinkMessage, HyperlinkCommand)
                {
                     Owner = Application.Current.MainWindow
                };

                // Show returns immediately; it does not wait for the user to dismiss the
                // notification.
                Notification.Show();
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
