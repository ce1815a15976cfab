/*
 * Declares the toolbar command IDs, the full-screen transitions and the hyperlink IDs as
 * explicitly numbered enums. DEFAULT_COMMAND and DefaultHyperlinkCommand take 0, which is the
 * value of an unset field.
 */
using Wpf = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public enum COMMAND
    {
        DEFAULT_COMMAND = 0,
        SESSION = 1,
        SHARE_MY_SCREEN = 2,
        INVITE_TECHNICIAN = 3,
        CHOOSE_MONITOR = 4,
        HIDE_REMOTE_CURSOR = 5,
        REMOTE_AUDIO = 6,
        SEND_CLIPBOARD_KEYSTROKES = 7,
        REMOTE_PRINT_BUTTON = 8,
        RUN_AS_SERVICE = 9,
        REQUEST_CONTROL = 10,
        SEND_CTRL_ALT_DEL = 11,
        LOCK_COMPUTER = 12,
        NORMAL_REBOOT = 13,
        SAFE_MODE_REBOOT = 14,
        EXIT = 15,
        VOICE_AND_VIDEO_CALL = 16,
        CHAT = 17,
        FILE_TRANSFER_BUTTON = 18,
        SCREENSHOT = 19,
        VIEW = 20,
        SIZE_BUTTON = 21,
        ACTUAL_SIZE = 22,
        FIT_TO_SCREEN = 23,
        /// <summary>
        /// IMAGE_QUALITY (24) is followed by its five choices, 25 to 29. They come in the same
        /// order as the rendering engine's ImageQuality events but offset by 6, so
        /// IMAGE_QUALITY_100 is 25 while ImageQuality100 is 19, and a cast between the two enums
        /// mismatches.
        /// </summary>
        IMAGE_QUALITY = 24,
        IMAGE_QUALITY_100 = 25,
        IMAGE_QUALITY_75 = 26,
        IMAGE_QUALITY_50 = 27,
        IMAGE_QUALITY_25 = 28,
        IMAGE_QUALITY_AUTO = 29,
        TOOLS = 30,
        BLACKEN_SCREEN = 31,
        BLOCK_INPUT = 32,
        MINIMIZE_VIEWER = 33,
        MAXIMIZE_VIEWER = 34
    }

    public enum FullScreenCommands
    {
        /// <summary>
        /// FullScreenMode is 0, so an unset value reads as entering full screen.
        /// </summary>
        FullScreenMode = 0,
        ExitFullScreenMode = 1,
        EnsureFullScreenDueToDisplaySettingsChanged = 2
    }

    public enum HyperlinkID
    {
        DefaultHyperlinkCommand = 0,
        ElevateToAdminMode = 1,
        AutoImageQuality = 2,
        NetworkSettings = 3,
        UpgradePlan = 4
    }
}
