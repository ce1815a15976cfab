/*
 * Lists the administrator tasks, numbered 0 to 3; an unset value reads as CleanupDisk.
 */
namespace ViewerUI.ViewModels.Commands
{
    public enum AdministratorTasksCommands
    {
        CleanupDisk = 0,
        ConfigureCleanup = 1,
        TaskScheduler = 2,
        UpdateGroupPolicy = 3
    }
}
