/*
 * Lists the tools a quick-launch command can open, numbered 0 to 39 without gaps. Members up to 17
 * name Windows administration tools, while later members carry names such as ActivityMonitor,
 * DiskUtility and EnergySaver. Every number is explicit, so an integer converted to this enum maps
 * by value alone; a new tool belongs at 40, and existing numbers should keep their places.
 */
namespace ViewerUI.ViewModels.Commands
{
    public enum QuickLaunchCommands
    {
        AddRemovePrograms = 0,
        CommandPrompt = 1,
        ComputerManagement = 2,
        ControlPanel = 3,
        DeviceManager = 4,
        DisplaySettings = 5,
        EventViewer = 6,
        FileShareManagement = 7,
        Firewall = 8,
        GroupPolicyEditor = 9,
        NSLookup = 10,
        NetworkConnections = 11,
        PerformanceMonitor = 12,
        Registry = 13,
        Services = 14,
        SystemInformation = 15,
        SystemProperties = 16,
        TaskManager = 17,
        SystemMonitor = 18,
        Terminal = 19,
        PowerStatistics = 20,
        SystemHelp = 21,
        Software = 22,
        CharacterMap = 23,
        SystemContacts = 24,
        ImageMounter = 25,
        SessionProperty = 26,
        SystemDisk = 27,
        LanguageSelector = 28,
        SystemLog = 29,
        FileShareProperty = 30,
        ActivityMonitor = 31,
        DiskUtility = 32,
        NetworkPreference = 33,
        DisplayPreference = 34,
        EnergySaver = 35,
        SecurityPrivacy = 36,
        SharingPreference = 37,
        ConsoleLog = 38,
        SystemTerminal = 39,
    }
}
