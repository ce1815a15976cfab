/*
 * Defines the crash handler contract. HandleCrash takes one of three recovery choices and an
 * optional exception that defaults to null, and SharingStartedTime is a settable timestamp.
 */
using System;

namespace ViewerUI.Services.CrashHandler
{
    public enum CrashHandlingArgument
    {
        RelaunchNewUI= 0,
        LaunchOldUI=1,
        CloseNativeViewer=2
    }
    public interface ICrashHandler
    {
        DateTime SharingStartedTime { get; set; }
        void HandleCrash(CrashHandlingArgument CrashHandlingArgument, Exception Exception = null);
    }
}
