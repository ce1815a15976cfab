/*
 * Names the actions that need an are-you-sure confirmation, such as ending the session, remote
 * power actions, disk cleanup and unattended-access setup; 0 is the default kind.
 */
namespace ViewerUI.Dialogs
{
    public enum AreYouSureDialogType
    {
        DefaultAreYouSureDialog = 0,
        EndSession = 1,
        RebootRemoteComputer = 2,
        SafeModeRebootRemoteComputer = 3,
        ShareMyScreen = 4,
        LockRemoteComputer = 5,
        LogOffRemoteComputer = 6,
        ShutdownRemoteComputer = 7,
        CleanupDiskQuickLaunch = 8,
        SetupUnattendedAccess = 9
    }
}
