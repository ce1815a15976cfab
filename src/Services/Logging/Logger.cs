using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ViewerUI.Services.Logging
{
    /// <summary>
    /// The viewer's log. Every entry goes to the day's file under the user's local application
    /// data, with the calling member and line.
    /// </summary>
    public static class Logger
    {
        public static ILogger Instance { get; } = new LoggerService(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ViewerUI", "Logs", "ViewerUI-.log"));

        public static void Debug(string message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Instance.LogMessage(message, LogLevel.Debug, CallerMemberName, CallerLineNumber);
        }

        public static void Info(string message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Instance.LogMessage(message, LogLevel.Info, CallerMemberName, CallerLineNumber);
        }

        public static void Warning(string message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Instance.LogMessage(message, LogLevel.Warning, CallerMemberName, CallerLineNumber);
        }

        public static void Error(string message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Instance.LogMessage(message, LogLevel.Error, CallerMemberName, CallerLineNumber);
        }

        public static void Fatal(string message, [CallerMemberName] string CallerMemberName = "", [CallerLineNumber] int CallerLineNumber = 0)
        {
            Instance.LogMessage(message, LogLevel.Fatal, CallerMemberName, CallerLineNumber);
        }
    }
}
