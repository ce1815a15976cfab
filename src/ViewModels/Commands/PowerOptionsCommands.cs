/*
 * Remote power actions are numbered 0 to 4; these numbers differ from the matching
 * AreYouSureDialogType members, which start at 2.
 */
namespace ViewerUI.ViewModels.Commands
{
    public enum PowerOptionsCommands
    {
        LockScreen = 0,
        LogOff = 1,
        Reboot = 2,
        SafeReboot = 3,
        ShutDown = 4,
    }
}
