using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Events;

namespace ViewerUI.Services.Logging
{
    /// <summary>
    /// Values rise with severity from 0 to 5, in the same order and with the same numbers as
    /// Serilog's LogEventLevel. A minimum-level check can use &gt;=.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 0,    // Verbose is the noisiest level, rarely (if ever) enabled for a production app.
        Debug = 1,      // Debug is used for internal system events that are not necessarily observable from the outside, but useful when determining how something happened.
        Info = 2,       // Information events describe things happening in the system that correspond to its responsibilities and functions. Generally these are the observable actions the system can perform.
        Warning = 3,    // When service is degraded, endangered, or may be behaving outside of its expected parameters, Warning level events are used.
        Error = 4,      // When functionality is unavailable or expectations broken, an Error event is used.
        Fatal = 5,      // The most critical level, Fatal events demand immediate attention.
    }

    public interface ILogger
    {
        /// <summary>
        /// The compiler fills CallerMemberName and CallerLineNumber at each call site. Passing them
        /// explicitly overrides that.
        /// </summary>
        void LogMessage(string Message, LogLevel Level = LogLevel.Info,
        [CallerMemberName] string CallerMemberName = "",
        [CallerLineNumber] int CallerLineNumber = 0);
        void DestroyLogger();
    }

    /// <summary>
    /// Writes each message through Serilog to a file that rolls over daily.
    /// </summary>
    public class LoggerService : ILogger
    {
        private readonly Serilog.Core.Logger SerilogLogger;

        public LoggerService(string LogFilePath)
        {
            SerilogLogger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(LogFilePath, rollingInterval: RollingInterval.Day, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {CallerMemberName}:{CallerLineNumber} {Message:l}{NewLine}")
                .CreateLogger();
        }

        public void LogMessage(string Message, LogLevel Level = LogLevel.Info,
        [CallerMemberName] string CallerMemberName = "",
        [CallerLineNumber] int CallerLineNumber = 0)
        {
            SerilogLogger.ForContext("CallerMemberName", CallerMemberName)
                .ForContext("CallerLineNumber", CallerLineNumber)
                .Write((LogEventLevel)Level, "{Message:l}", Message);
        }

        public void DestroyLogger()
        {
            SerilogLogger.Dispose();
        }
    }
}
