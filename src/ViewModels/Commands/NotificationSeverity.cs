/*
 * Lists the severity levels for a notification; an unset value is DefaultNotificationSeverity,
 * which is 0.
 */
namespace ViewerUI.ViewModels.Commands
{
    public enum NotificationSeverity
    {
        DefaultNotificationSeverity = 0,
        Info = 1,
        Warning = 2,
        Success = 3,
        Failure = 4
    }
}
