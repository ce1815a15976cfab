/*
 * Holds the details of one viewer session for data binding, filled from two sources. At
 * construction it subscribes to the RenderingEngineMsgsProcessor, builds a forwarded argument
 * string from the startup arguments, sets defaults and then parses the arguments into properties.
 * After that, processor events overwrite the session type, service flag, notes digest and public
 * key. SessionTitle, SessionDuration and the two flags raise PropertyChanged only when their value
 * changes, and the plain auto-properties raise nothing. When the processor raises
 * UnsubscribeAllEvents, all five handlers are detached, including that one.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models
{
    public class SessionDetails : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Kept so that the same handlers can be removed from this instance in the unsubscribe
        /// handler.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private string _SessionDuration;
        private string _SessionTitle;
        private bool _IsAssistRunningAsService;
        private bool _IsSessionURS;
        #endregion

        #region Public Members
        public bool IsViewerUIInvokedAfterCrash { get; set; }
        public string CommandLineArgs { get; set; }
        public string SessionID { get; set; }
        public string TechnicianEmail { get; set; }
        public string GatewayServer { get; set; }
        public string AlternateGatewayServer { get; set; }
        public string FileTransferGateway { get; set; }
        public string AlternateFileTransferGateway { get; set; }
        public string WebServer { get; set; }
        public string JoinServer { get; set; }
        public string ClientID { get; set; }
        public string SessionNotesDigest { get; set; }
        public string AutoLogonPublicKey { get; set; }
        public string SessionToken { get; set; }
        public string ClientToken { get; set; }
        public DateTime SharingStartedTime { get; set; }
        public string KeyValidTill { get; set; }
        public string Zuid { get; set; }
        public string Zsoid { get; set; }
        /// <summary>
        /// Notifies only on a real change, so assigning an equal string raises nothing; no code in
        /// this class assigns it.
        /// </summary>
        public string SessionDuration
        {
            get
            {
                return _SessionDuration;
            }
            set
            {
                if (_SessionDuration != value)
                {
                    _SessionDuration = value;
                    OnPropertyChanged("SessionDuration");
                }
            }
        }

        public string SessionTitle
        {
            get
            {
                return _SessionTitle;
            }
            set
            {
                if (_SessionTitle != value)
                {
                    _SessionTitle = value;
                    OnPropertyChanged("SessionTitle");
                }
            }
        }
        public bool IsAssistRunningAsService
        {
            get
            {
                return _IsAssistRunningAsService;
            }
            set
            {
                if (_IsAssistRunningAsService != value)
                {
                    _IsAssistRunningAsService = value;
                    OnPropertyChanged("IsAssistRunningAsService");
                }
            }
        }
        public bool IsSessionURS
        {
            get
            {
                return _IsSessionURS;
            }
            set
            {
                if (_IsSessionURS != value)
                {
                    _IsSessionURS = value;
                    OnPropertyChanged("IsSessionURS");
                }
            }
        }
        public bool IsDemoOptionEnabled { get; set; }
        #endregion
        public SessionDetails(StartupEventArgs e, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                // Each handler attached here is removed again in
                // RenderingEngineMsgsProcessor_UnsubscribeAllEvents, so a new subscription needs a
                // matching removal there.
                this.RenderingEngineMsgsProcessor.UpdateIsSessionURS += RenderingEngineMsgsProcessor_IsSessionURS;
                this.RenderingEngineMsgsProcessor.UpdateIsAssistRunningAsService += RenderingEngineMsgsProcessor_UpdateIsAssistRunningAsService;
                this.RenderingEngineMsgsProcessor.UpdateSessionNotesDigest += RenderingEngineMsgsProcessor_UpdateSessionNotesDigest;
                this.RenderingEngineMsgsProcessor.UpdateAutoLogonPublicKey += RenderingEngineMsgsProcessor_UpdateAutoLogonPublicKey;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                // Runs over the raw arguments separately from the loop below, so an argument this
                // loop ignores is still forwarded unless FormCommandLineArguments excludes it.
                FormCommandLineArguments(e); //Creating Arguments to pass on to RE
                IsSessionURS = false;
                IsDemoOptionEnabled = false;
                IsViewerUIInvokedAfterCrash = false;
                // The service flag starts true and stays true until the processor reports
                // otherwise.
                IsAssistRunningAsService = true;
                // Options with a value read it with ++i, which also skips it in the loop. For "-k
                // 42 -js host" the loop sets SessionID to "42" and JoinServer to "host". A value
                // option at the end has no next argument, so indexing throws, the catch below logs
                // it, and any later arguments stay unparsed.
                for (int i = 0; i < e.Args.Length; i++)
                {
                    switch (e.Args[i])
                    {
                        case "-k":
                            SessionID = e.Args[++i];
                            Logger.Info("Session key: " + SessionID);
                            continue;
                        case "-email":
                            TechnicianEmail = e.Args[++i];
                            continue;
                        case "-ms":
                            WebServer = e.Args[++i];
                            continue;
                        case "-js":
                            JoinServer = e.Args[++i];
                            continue;
                        case "-NewUICrashed":
                            IsViewerUIInvokedAfterCrash = true;
                            Logger.Info("UI is being relaunched due to crash");
                            // Blocks the constructing thread for three seconds before parsing
                            // continues.
                            Thread.Sleep(3000);
                            continue;
                        case "-SharingStartedTime":
                            // Consumes the next two arguments, a date and a time, and joins them
                            // with a space to match the exact format. Any other shape throws
                            // FormatException, which ends parsing through the catch below.
                            string date = e.Args[++i].ToString() + " " + e.Args[++i].ToString();
                            SharingStartedTime = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss",
                            System.Globalization.CultureInfo.InvariantCulture);
                            continue;
                        case "-session_token":
                            SessionToken = e.Args[++i];
                            continue;
                        default:
                            // The value of an unknown option is not consumed, so it is logged as a
                            // separate unhandled argument on the next pass.
                            Logger.Debug("Unhandled command line argument: " + e.Args[i]);
                            continue;
                    }
                }
                Logger.Info("Session details initialized successfully");
            }
            catch (Exception ex)
            {
                // Only logs; the object is returned with whatever properties were set before the
                // failure.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards every argument except -NewUICrashed, and except -SharingStartedTime with its
        /// two values, then appends a fixed flag. For "-k 42 -NewUICrashed -ms host" the result is
        /// "-k 42 -ms host -UseNewViewerUI true".
        /// </summary>
        public void FormCommandLineArguments(StartupEventArgs e)
        {
            try
            {
                for (int i = 0; i < e.Args.Length; i++)
                {
                    if (e.Args[i].Equals("-NewUICrashed"))
                    {
                        continue;
                    }
                    else if (e.Args[i].Equals("-SharingStartedTime"))
                    {
                        i += 2;
                        continue;
                    }
                    // CommandLineArgs starts null, and string concatenation treats null as empty.
                    // A second call appends to the existing text instead of replacing it.
                    CommandLineArgs += e.Args[i] + " ";
                }
                CommandLineArgs += "-UseNewViewerUI true";
                // The token value is masked only in the log line: "-session_token abc" is written
                // as "-session_token ***", while CommandLineArgs keeps the real value.
                Logger.Info("CommandLineArgs: " + Regex.Replace(CommandLineArgs, @"(-session_token\s+)\S+", "$1***"));
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns null only if FormCommandLineArguments failed before its first append; with no
        /// arguments at all it still returns "-UseNewViewerUI true".
        /// </summary>
        public string GetCommandLineArgs()
        {
            try
            {
                return CommandLineArgs;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Could not return command line args. Fatal Error: " + ex.Message);
            }
            return "";
        }
        private void RenderingEngineMsgsProcessor_IsSessionURS(object sender, bool IsSessionURS)
        {
            try
            {
                this.IsSessionURS = IsSessionURS;
                // The title uses SessionID as it stands when the event arrives, so a null
                // SessionID leaves only the prefix and "#".
                if (this.IsSessionURS)
                {
                    SessionTitle = "On Demand Remote Access #" + SessionID;
                }
                else
                {
                    SessionTitle = "On Demand Remote Support #" + SessionID;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void RenderingEngineMsgsProcessor_UpdateIsAssistRunningAsService(object sender, bool IsAssistRunningAsService)
        {
            try
            {
                this.IsAssistRunningAsService = IsAssistRunningAsService;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void RenderingEngineMsgsProcessor_UpdateSessionNotesDigest(object sender, string SessionNotesDigest)
        {
            try
            {
                this.SessionNotesDigest = SessionNotesDigest;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void RenderingEngineMsgsProcessor_UpdateAutoLogonPublicKey(object sender, string AutoLogonPublicKey)
        {
            try
            {
                this.AutoLogonPublicKey = AutoLogonPublicKey;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                // Each removal matches a subscription in the constructor. Removing the
                // UnsubscribeAllEvents handler as well means a repeated event no longer reaches
                // this object.
                RenderingEngineMsgsProcessor.UpdateIsSessionURS -= RenderingEngineMsgsProcessor_IsSessionURS;
                RenderingEngineMsgsProcessor.UpdateIsAssistRunningAsService -= RenderingEngineMsgsProcessor_UpdateIsAssistRunningAsService;
                RenderingEngineMsgsProcessor.UpdateSessionNotesDigest -= RenderingEngineMsgsProcessor_UpdateSessionNotesDigest;
                RenderingEngineMsgsProcessor.UpdateAutoLogonPublicKey -= RenderingEngineMsgsProcessor_UpdateAutoLogonPublicKey;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
    }
}
