/*
 * Turns text messages from the rendering engine into .NET events that the rest of the viewer UI
 * subscribes to. HandleParsedMessageFromRenderingEngine has the formatter decode each message and
 * then dispatches it by message type to the event, data, ack or notification handler. Event and
 * data payloads become typed event invocations, and localized strings are written into the WPF
 * application resources. The shared state is one private toolbar handle: every message except the
 * two data keys that set the toolbar handle or report a rendering engine restart must come from
 * that handle, or it is logged and dropped. Each method but the constructor catches all
 * exceptions, including those thrown by subscribers, sends the crash handler a relaunch request
 * and logs them.
 */
using Newtonsoft.Json.Linq;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging ;

using System;
using System.Windows;
using System.Threading.Tasks;

namespace ViewerUI.Services.Communication.Processor
{
    /// <summary>
    /// Keeps the toolbar handle state and exposes one event per UI change the rendering engine can
    /// request. Subscribers attach to the events, and a host passes each raw message to
    /// HandleParsedMessageFromRenderingEngine. Subscribers run inside that dispatch call, so
    /// anything they throw lands in this class's catch blocks and reaches the crash handler.
    /// </summary>
    public class RenderingEngineMsgsProcessor
    {
        #region Properties
        /// <summary>
        /// Holds the sender handle that ValidateReceivedMessageHandle compares against. It starts
        /// as IntPtr.Zero and changes only when an "UpdateToolbarHandle" data message is accepted.
        /// The CloseViewer, SwitchPresenter and ATTStopFromGateway paths tell subscribers about a
        /// zero handle but leave this value as it was.
        /// </summary>
        private IntPtr ToolbarProxyHandle { get; set; }
        /// <summary>
        /// Gates crash recovery, because an "UpdateRenderingEngineHandle" message is acted on only
        /// while this is true. The constructor sets it false, and inside the class only
        /// HandleRenderingEngineCrash sets it true, and that method is reached only when it is
        /// already true. The first true must therefore be set from outside once the hosted window
        /// is up; until then restart reports are dropped without a log entry.
        /// </summary>
        public bool IsHostedWindowLoaded { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the newly parsed toolbar handle. It is also raised with IntPtr.Zero when the
        /// viewer closes, the presenter switches or ATTStopFromGateway arrives.
        /// </summary>
        public event EventHandler<IntPtr> ToolbarProxyHandleUpdatedEvent;
        /// <summary>
        /// Raised with the parsed video canvas handle on "UpdateVideoCanvasHandle" data, and with
        /// IntPtr.Zero on the ResetVideoCanvasHandle event.
        /// </summary>
        public event EventHandler<IntPtr> VideoCanvasHandleUpdatedEvent;
        /// <summary>
        /// Raised from HandleRenderingEngineCrash with the restarted engine's handle.
        /// IsHostedWindowLoaded reads false for the whole time the subscribers run.
        /// </summary>
        public event EventHandler<IntPtr> RenderingEngineCrashEvent;
        /// <summary>
        /// Carries the whole parsed JSON object of a Notify_User message; no field inside it is
        /// read in this class.
        /// </summary>
        public event EventHandler<JObject> NotifyUser;


        /// <summary>
        /// Receives the raw "SubscriptionDetails" string unchanged, so parsing it is left to the
        /// subscriber.
        /// </summary>
        public event EventHandler<string> ParseSubscriptionDetails;
        /// <summary>
        /// Sent true for the SessionTypeURS event and false for SessionTypeRS.
        /// </summary>
        public event EventHandler<bool> UpdateIsSessionURS;
        public event EventHandler<bool> UpdateIsAssistRunningAsService;
        public event EventHandler<string> UpdateSessionNotesDigest;
        public event EventHandler<string> UpdateAutoLogonPublicKey;
        public event EventHandler<string> UpdateAgentDetails;
        public event EventHandler<string> UpdateDeviceDetails;
        /// <summary>
        /// Raised only with true, right after the main window is activated and focused on
        /// FocusShiftDueToResizeAtRenderingEngine.
        /// </summary>
        public event EventHandler<bool> UpdateCanShowPopUps;
        public event Action MacAgentConnected;
        public event Action LinuxAgentConnected;
        /// <summary>
        /// Carries the "Enable" field of a "CheckAndEnableDisableMenuItems" message and is raised
        /// before the individual feature flags.
        /// </summary>
        public event EventHandler<bool> UpdateEnableMenuItems;
        /// <summary>
        /// Fed from several sources. Four control-loss events send false, three control-gain events
        /// send true, and the "IsTechieHavingControl" field of caption and property messages sends
        /// its own value. Whichever arrives last wins.
        /// </summary>
        public event EventHandler<bool> UpdateIsControlAvailable;
        public event EventHandler<bool> UpdateIsAgentUp;
        public event EventHandler<bool> UpdateCanSupportFileTransfer;
        public event EventHandler<bool> UpdateCanSupportNativeVoiceOrVideoCall;
        public event EventHandler<bool> UpdateCanSupportRemotePrint;
        public event EventHandler<bool> UpdateIsBlackenScreenActive;
        public event Action BlackenScreenNotSupported; 
        public event EventHandler<bool> UpdateIsChatEnabled;
        /// <summary>
        /// The five quality events carry no value; the chosen level is told only by which of them
        /// fires.
        /// </summary>
        public event Action ImageQuality100;
        public event Action ImageQuality75;
        public event Action ImageQuality50;
        public event Action ImageQuality25;
        public event Action ImageQualityAuto;
        /// <summary>
        /// Fed from the ImageQualityAutoCheck and ImageQualityAutoUnCheck events and from the
        /// "UnCheckImageQualityAuto" field, whose value is forwarded unchanged.
        /// </summary>
        public event EventHandler<bool> UpdateAllowImageQualityAutoChange;
        /// <summary>
        /// Raised from the two monitor-count events and from "EnableChooseMonitor" in three kinds
        /// of data message. It is always sent false when menu items are disabled.
        /// </summary>
        public event EventHandler<bool> UpdateIsChooseMonitorEnabled;
        /// <summary>
        /// Carries the int from the "MonitorCount" data field. The separate monitor-count events
        /// only toggle UpdateIsChooseMonitorEnabled and never raise this.
        /// </summary>
        public event EventHandler<int> UpdateMonitorCount;
        public event EventHandler<string> UpdateAgentResolution;
        public event EventHandler<string> UpdateMonitorResolutionDetails;
        public event EventHandler<int> UpdateCurrentMonitor;
        public event EventHandler<string> UpdateMonitorDetails;
        public event EventHandler<bool> UpdateIsRemoteAudioActive;
        public event EventHandler<bool> UpdateIsHideRemoteCursorActive;
        public event EventHandler<bool> UpdateIsDisableRemoteInputActive;
        public event Action DisableRemoteInputNotSupported;
        /// <summary>
        /// FitToScreen and ActualSize fire for the explicit events and also from
        /// SetControlCaptions, where at most one of the two fires per message.
        /// </summary>
        public event Action FitToScreen;
        public event Action ActualSize;
        public event Action TakeScreenshot;
        public event EventHandler<string> NotifyUnattendedAlreadyConfigured;
        public event Action ResetToolbar;
        public event Action ShowToolbar;
        public event Action HideToolbar;
        /// <summary>
        /// Raised after subscribers of ToolbarProxyHandleUpdatedEvent have already been told about
        /// a zero handle.
        /// </summary>
        public event Action CloseViewerEventFromRenderingEngine ;
        public event Action AgentConnectionDown;
        public event Action ShowControlRestrictionDialog;
        public event Action ShowCustomerInvitePage;
        public event Action AgentConnectedToGateway;
        public event Action AgentStartedScreenSharing;
        public event Action AgentDeclinedScreenSharing;
        public event Action AgentPausedScreenSharing;
        public event Action AgentStartedOrResumedScreenSharing;
        public event Action AgentLeft;
        public event Action AgentLoggingOff;
        public event Action TechnicianConnectionDown;
        public event Action ServerNotReachable;
        public event Action RebootInitiated;
        public event Action RebootUnderProcess;
        public event Action RebootDoneAndReconnecting;
        public event Action RebootReconnected;
        public event Action NeedIdleSessionConfirmation;
        public event Action SessionNotIdle;
        public event Action SessionTimedOut;
        public event Action InvalidSessionKey;
        public event Action ATTStopFromGateway;
        public event Action OpenEnterAdminCredentialsDialog;
        public event EventHandler<string> HandleElevateToAdminModeViewerCredentialResponse;
        public event EventHandler<string> HandleElevateToAdminModeViewerResponseContinueErrorMsg;
        public event EventHandler<string> HandleServiceConfirmFailureErrorMsg;
        /// <summary>
        /// The five proxy events are raised together in the same order in both branches of
        /// UpdateProxyServerDetails, and ReconnectHttpClient follows them.
        /// </summary>
        public event EventHandler<bool> UpdateIsProxyGiven;
        public event EventHandler<int> UpdateProxyPort;
        public event EventHandler<string> UpdateProxyHost;
        public event EventHandler<string> UpdateProxyPassword;
        public event EventHandler<string> UpdateProxyUserName;
        /// <summary>
        /// Raised last by UpdateProxyServerDetails, after the five proxy values, so a subscriber
        /// that reconnects sees the new settings. It is not raised when reading a proxy field
        /// throws part way.
        /// </summary>
        public event Action ReconnectHttpClient;
        public event Action ServiceConfirmSuccess;
        public event Action ServiceConfirmFailure;
        public event Action ServiceAgentInstallationSuccess;
        public event Action ServiceAgentInstallationFailure;
        public event Action ImageAccessDenied;
        public event Action BringAllWindowToForeground;
        public event Action OnDemandSessionRecordingStarted;
        public event Action OnDemandSessionRecordingStopped;
        /// <summary>
        /// Raised only through TriggerUnsubscribeAllEvents; the class itself never detaches any
        /// handler.
        /// </summary>
        public event Action UnsubscribeAllEvents;
        #endregion End of Events

        #region Constructor
        /// <summary>
        /// The try guards only the two assignments. A failure here is logged but, unlike in every
        /// other method, is not passed to the crash handler.
        /// </summary>
        public RenderingEngineMsgsProcessor()
        {
            try
            {
                // Intializing properties
                ToolbarProxyHandle = IntPtr.Zero;
                IsHostedWindowLoaded = false;
            }
            catch (Exception Ex)
            {
                // Only the log entry is written here; no relaunch is requested from the
                // constructor.
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }
        #endregion End of Constructor

        #region General Functions
        /// <summary>
        /// To validate received message handle
        /// </summary>
        /// <param name="MessageFromHandle">Handle from which message is received</param> 
        /// <returns>Return true if Tool_proxyHandle else false</returns>
        private bool ValidateReceivedMessageHandle(IntPtr MessageFromHandle)
        {
            try
            {
                // Plain value comparison against the stored handle. While ToolbarProxyHandle is
                // still IntPtr.Zero, a sender handle of zero passes and any real handle fails. For
                // example, sender 0x1A2B returns false until an "UpdateToolbarHandle" message has
                // stored that exact value.
                if (MessageFromHandle.Equals(ToolbarProxyHandle))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception Ex)
            {
                // An exception here sends the crash handler a relaunch request and makes the
                // message count as unverified. The null-conditional skips the crash handler when
                // no instance exists, which leaves only the log entry.
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// To parse received message from rendering engine
        /// </summary>
        /// <param name="Message">Message from rendering engine</param>        
        public async Task HandleParsedMessageFromRenderingEngine(string Message)
        {
            try
            {
                // Task.Delay(0) returns an already completed task, so this await does not yield.
                // The rest of the method, and every subscriber it reaches, runs synchronously on
                // the caller's thread.
                await Task.Delay(0);
                //Parsing received message from rendering engine
                CommToRenderingEngineFormatter CommToRenderingEngineFormatter = new CommToRenderingEngineFormatter();
                // A new formatter is built for each message. Its result supplies the message type,
                // the sender handle and either a viewer event or a payload string. If decoding
                // throws, the outer catch reports it and nothing is dispatched.
                ReceivedMsgDataStruct ParsedOrReceivedMsgStruct = CommToRenderingEngineFormatter.ParseReceivedMsgFromRenderingEngine(Message);

                //Determining the message is of which message type 
                switch (ParsedOrReceivedMsgStruct.eMessageType)
                {
                    // Only Event_Passing uses the decoded event value; the other three message
                    // types pass the raw payload string on.
                    case MESSAGE_TYPE.Event_Passing:
                        //  Handle Event
                        HandleEventPassed(ParsedOrReceivedMsgStruct.eViewerEvent, ParsedOrReceivedMsgStruct.MessageFromHandle);
                        break;

                    case MESSAGE_TYPE.Data_Passing:
                        //  Handle Data
                        HandleDataPassed(ParsedOrReceivedMsgStruct.Message, ParsedOrReceivedMsgStruct.MessageFromHandle);
                        break;

                    case MESSAGE_TYPE.Ack:
                        //  Handle Ack Msgs
                        HandleAckReceived(ParsedOrReceivedMsgStruct.Message, ParsedOrReceivedMsgStruct.MessageFromHandle);
                        break;

                    // The Notify_User payload is parsed as JSON inside HandleNotificationReceived,
                    // so a non-JSON string ends in that method's catch block and not in this one.
                    case MESSAGE_TYPE.Notify_User:
                        //  Handle Notify User
                        HandleNotificationReceived(ParsedOrReceivedMsgStruct.Message, ParsedOrReceivedMsgStruct.MessageFromHandle);
                        break;
                    // Any other message type is logged and dropped without a handle check.
                    default:
                        Logger.Error($"Unhandled MessageType received from Rendering Engine: {ParsedOrReceivedMsgStruct.eMessageType}");
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                // Reached only by failures in decoding. The four handlers called above catch their
                // own exceptions and never let them rise this far.
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To handle notification received.
        /// </summary>
        /// <param name="Data">Notification data received</param>
        /// <param name="MessageFromHandle">rendering engine handle from which msg is received</param> 
        private void HandleNotificationReceived(string Data, IntPtr MessageFromHandle)
        {
            try
            {
                // The sender check runs before parsing, so a payload from a different handle is
                // never parsed. It is written to the log exactly as received.
                if (ValidateReceivedMessageHandle(MessageFromHandle))
                {
                    JObject ParsedMessage = JObject.Parse(Data);
                    // Subscribers receive the parsed object itself. With no subscriber attached,
                    // the parse still happens and the result is discarded.
                    NotifyUser?.Invoke(this , ParsedMessage);
                }
                else
                {
                    // The whole payload text is logged at fatal level and the notification is
                    // dropped.
                    Logger.Fatal("Message received from malicious handle:" + Data);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To handle ACK Message received from ToolbarUI.
        /// </summary>
        /// <param name="Data">Ack message from remote session</param>
        /// <param name="MessageFromHandle">rendering engine handle from which msg is received</param> 
        private void HandleAckReceived(string Data, IntPtr MessageFromHandle)
        {
            try
            {
                // Acks carry nothing to act on. The only visible effect of this method is a log
                // entry when the sender differs from the toolbar handle.
                if (ValidateReceivedMessageHandle(MessageFromHandle))
                {
                    //Nothing to do as of now.
                    //As of now doing nothing because as a practice every message has Ack instead of actual data.
                }
                else
                {
                    // Logs the ack payload text when the sender check fails.
                    Logger.Fatal("Message received from malicious handle:" + Data);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To handle data received from ToolbarUI.
        /// </summary>
        /// <param name="Data">Data from remote session</param>        
        /// <param name="MessageFromHandle">rendering engine handle from which msg is received</param> 
        private void HandleDataPassed(string Data, IntPtr MessageFromHandle)
        {
            try
            {
                // Parsing comes before any handle check because the DataKey decides which check
                // applies. Invalid JSON, or JSON that is not an object, throws here and reaches
                // the crash handler.
                JObject ParsedMessage = JObject.Parse(Data);
                // A missing "DataKey" yields a null token, and calling ToObject on it throws
                // before any branch is chosen. Keys are matched exactly and case-sensitively, both
                // by the two Equals checks and by the switch.
                string DataKey = ParsedMessage["DataKey"].ToObject<string>();

                // These two keys are handled before the general handle check because they are what
                // set or replace the handle the check compares against. Until "UpdateToolbarHandle"
                // arrives, ToolbarProxyHandle is IntPtr.Zero, so every later branch only accepts
                // messages whose sender handle is also zero. Once a toolbar handle is known, only
                // that toolbar may replace it.
                if ("UpdateToolbarHandle".Equals(DataKey) && (ToolbarProxyHandle == IntPtr.Zero || ValidateReceivedMessageHandle(MessageFromHandle)))
                {
                    // extracting toolbar handle on rendering engine initiation
                    string ToolbarHandle = ParsedMessage["ToolbarHandle"].ToObject<string>();
                    // The handle travels as a hexadecimal string, so "1A2B" becomes 6699.
                    // "FFFFFFFF" becomes -1 because Convert.ToInt32 reads the 32 bits as a signed
                    // value, and a wider value throws OverflowException before the field changes.
                    // The field is set before the event so that the next message from the new
                    // handle already passes validation.
                    ToolbarProxyHandle = new IntPtr(Convert.ToInt32(ToolbarHandle, 16));
                    // Subscribers receive exactly the value just stored in ToolbarProxyHandle.
                    UpdateToolbarProxyHandle(ToolbarProxyHandle);
                }
                else if ("UpdateRenderingEngineHandle".Equals(DataKey))
                {
                    // Handling RE crash
                    if (IsHostedWindowLoaded)
                    {
                        // extracting rendering engine handle on rendering engine crash
                        string RenderingEngineHandle = ParsedMessage["RenderingEngineHandle"].ToObject<string>();
                        // Uses the same hexadecimal conversion as the toolbar handle. The result
                        // goes only to crash subscribers; it is never stored and takes no part in
                        // later sender checks. This branch runs whatever the sender handle is, and
                        // when IsHostedWindowLoaded is false the message is dropped without a log
                        // entry.
                        IntPtr NewRenderingEngineHandle = new IntPtr(Convert.ToInt32(RenderingEngineHandle, 16));
                        HandleRenderingEngineCrash(NewRenderingEngineHandle);
                    }
                }
                else if (ValidateReceivedMessageHandle(MessageFromHandle))
                {
                    // Every remaining key is accepted only from the stored toolbar handle. A key
                    // that arrives from that handle but is not listed below reaches the default
                    // branch and is logged as an error.
                    switch (DataKey)
                    {
                        // The strings go into application-wide resources, so a later message of
                        // this kind overwrites the earlier values key by key.
                        case "InitializeAllGlobalStrings":
                            //Intializing Localization strings
                            InitializeAllGlobalStrings(ParsedMessage);
                            break;

                        // Forwards only two flags, IsAssistRunningAsService and IsAgentUp, through
                        // HandleElevationDetails.
                        case "HandleServiceDetails":
                            HandleElevationDetails(ParsedMessage);
                            break;

                        // SetControlCaptions carries every field that UpdateControlProperties
                        // reads, plus the view mode and the voice or video call visibility. Both
                        // raise the six shared state events in the same order.
                        case "SetControlCaptions":
                            SetControlCaptions(ParsedMessage);
                            break;

                        case "UpdateControlProperties":
                            UpdateControlProperties(ParsedMessage);
                            break;

                        // The "Enable" field picks one of two paths: read the feature flags from
                        // the payload, or send fixed values without reading any other field.
                        case "CheckAndEnableDisableMenuItems":
                            CheckAndEnableDisableMenuItems(ParsedMessage);
                            break;

                        case "UpdateVideoCanvasHandle":
                            // Same hexadecimal convention as the toolbar handle, so "00A0" gives
                            // 160. Unlike the toolbar handle, this value is not kept here and has
                            // no effect on validation.
                            string VideoCanvasHandle = ParsedMessage["VideoCanvasHandle"].ToObject<string>();
                            IntPtr NewVideoCanvasHandle = new IntPtr(Convert.ToInt32(VideoCanvasHandle, 16));
                            UpdateVideoCanvasHandle(NewVideoCanvasHandle);
                            break;

                        case "UpdateSubscriptionDetails":
                            Logger.Info("Updating Subscription Details");
                            // The subscription string is forwarded without any parsing.
                            string SubscriptionDetails = ParsedMessage["SubscriptionDetails"].ToObject<string>();
                            ParseSubscriptionDetails?.Invoke(this, SubscriptionDetails);
                            break;

                        case "UpdateProxyServerDetails":
                            UpdateProxyServerDetails(ParsedMessage);
                            break;

                        case "UpdateSendSessionNotesDigest":
                            Logger.Info("Updating Send Feedback Digest");
                            // The value is read from the "SessionNotesDigest" field, not from a
                            // field named after the DataKey. If that field is missing, the call
                            // throws and ends in the outer catch.
                            UpdateSessionNotesDigest?.Invoke(this, ParsedMessage["SessionNotesDigest"].ToObject<string>());
                            break;

                        case "UpdateAgentDetails":
                            Logger.Info("Updating Agent Details");
                            UpdateAgentDetails?.Invoke(this, ParsedMessage["AgentDetails"].ToObject<string>());
                            break;

                        case "UpdateAutoLogonPublicKey":
                            Logger.Info("Updating AutoLogon Public Key");
                            UpdateAutoLogonPublicKey?.Invoke(this, ParsedMessage["AutoLogonPublicKey"].ToObject<string>());
                            break;



						// The three elevation and service messages read their string from a field
						// with the same name as the DataKey and pass it on unchanged.
						case "ElevateToAdminModeViewerCredentialResponse":
                            Logger.Info("Handling Elevate To Admin Mode Viewer Credential Response");
                            HandleElevateToAdminModeViewerCredentialResponse?.Invoke(this, ParsedMessage["ElevateToAdminModeViewerCredentialResponse"].ToObject<string>());
                            break;

                        case "ElevateToAdminModeResponseContinueErrorMsg":
                            Logger.Info("Handling Elevate To Admin Mode Response Continue Error Msg");
                            HandleElevateToAdminModeViewerResponseContinueErrorMsg?.Invoke(this, ParsedMessage["ElevateToAdminModeResponseContinueErrorMsg"].ToObject<string>());
                            break; 

                        case "ServiceConfirmFailureErrorMsg":
                            Logger.Info("Handling Service Confirm Failure Error");
                            HandleServiceConfirmFailureErrorMsg?.Invoke(this, ParsedMessage["ServiceConfirmFailureErrorMsg"].ToObject<string>());
                            break;

                        case "UpdateDeviceDetails":
                            Logger.Info("Updating Device Details");
                            UpdateDeviceDetails?.Invoke(this, ParsedMessage["DeviceDetails"].ToObject<string>());
                            break;

                        case "UpdateAgentResolution":
                            Logger.Info("Updating Current Resolution");
                            // Reads the field "CurrentAgentResolution", whose name differs from
                            // the key, and passes the string on exactly as received.
                            string CurrentResolution = ParsedMessage["CurrentAgentResolution"].ToObject<string>();
                            UpdateAgentResolution?.Invoke(this, CurrentResolution);
                            break;

                        case "ListMonitorResolution":
                            Logger.Info("Updating Monitor Resolution Details");
                            // The "MonitorResolutionList" value is passed on as one string;
                            // splitting it into entries is left to the subscriber.
                            string Resolution = ParsedMessage["MonitorResolutionList"].ToObject<string>();
                            UpdateMonitorResolutionDetails?.Invoke(this, Resolution);
                            break;

                        case "CurrentMonitor":
                            Logger.Info("Updating Current Monitor");
                            // ToObject<int> must convert the field to an int. A value that cannot
                            // convert throws, ends in the outer catch, and the event is not
                            // raised.
                            int CurrentMonitor = ParsedMessage["CurrentMonitor"].ToObject<int>();
                            UpdateCurrentMonitor?.Invoke(this, CurrentMonitor);
                            break;

                        case "MonitorCount":
                            Logger.Info("Updating Number of Monitors");
                            // The count is forwarded as received, so 3 stays 3. It does not change
                            // UpdateIsChooseMonitorEnabled, which follows the separate
                            // monitor-count events.
                            int Monitors = ParsedMessage["MonitorCount"].ToObject<int>();
                            UpdateMonitorCount?.Invoke(this, Monitors);
                            break;

                        case "UnattendedAlreadyConfigured":
                            Logger.Info("Received Notification for Setup Unattended Access");
                            // The subscriber gets the string from the "TechnicianMail" field, not
                            // from a field named after the key.
                            NotifyUnattendedAlreadyConfigured?.Invoke(this, ParsedMessage["TechnicianMail"].ToObject<string>());
                            break;

                        case "UpdateMonitorDetails":
                            Logger.Info("Updating Monitor Details");
                            UpdateMonitorDetails?.Invoke(this, ParsedMessage["MonitorDetails"].ToObject<string>());
                            break;

                        default:
                            // Reads DataKey again from the payload; it is the same value the
                            // switch compared.
                            Logger.Error("Unhandled DataKey passed from RE: " + ParsedMessage["DataKey"].ToObject<string>());
                            break;
                    }
                }
                else
                {
                    // Reached when neither of the two handle-setting keys matched and the sender
                    // differs from ToolbarProxyHandle. The message is dropped and its whole
                    // payload is logged.
                    Logger.Fatal("Message received from malicious handle:" + Data);
                }
            }
            catch (Exception Ex)
            {
                // Any failure ends here, whether from parsing, a missing field, a handle
                // conversion or a subscriber. A single bad message therefore requests a UI
                // relaunch whenever a crash handler instance exists.
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To handle events received from ToolbarUI.
        /// </summary>
        /// <param name="ViewerEvent">Event from remote session</param>
        /// <param name="MessageFromHandle">rendering engine handle from which msg is received</param> 
        private void HandleEventPassed(UIEventsFromRenderingEngine ViewerEvent, IntPtr MessageFromHandle)
        {
            try
            {
                // Every event, CloseViewer included, needs the sender to match the stored toolbar
                // handle. Before any toolbar handle is stored, that means a sender handle of zero.
                if (ValidateReceivedMessageHandle(MessageFromHandle))
                {
                    switch (ViewerEvent)
                    {
                        // These two events are recognized but do nothing, which keeps them out of
                        // the default branch's error log.
                        case UIEventsFromRenderingEngine.DisableShareMyScreen:
                        case UIEventsFromRenderingEngine.EnableShareMyScreen:
                            break;

                        // The monitor-count events only toggle the choose-monitor option; the
                        // count itself comes through the "MonitorCount" data message.
                        case UIEventsFromRenderingEngine.MonitorCountLessThanOrEqualToOne:
                            UpdateIsChooseMonitorEnabled?.Invoke(this, false);
                            break;
                        case UIEventsFromRenderingEngine.MonitorCountMoreThanOne:
                            UpdateIsChooseMonitorEnabled?.Invoke(this, true);
                            break;
                        // Four loss events share false, and the three cases below share true.
                        // RequestControl counts among the true cases, so the flag turns true as
                        // soon as control is requested.
                        case UIEventsFromRenderingEngine.GiveUpControl:
                        case UIEventsFromRenderingEngine.ControlRevoked:
                        case UIEventsFromRenderingEngine.ControlRequestDenied:
                        case UIEventsFromRenderingEngine.ControlNotAvailable:
                            UpdateIsControlAvailable?.Invoke(this, false);
                            break;
                        case UIEventsFromRenderingEngine.RequestControl:
                        case UIEventsFromRenderingEngine.ControlRequestAccepted:
                        case UIEventsFromRenderingEngine.ControlAvailable:
                            UpdateIsControlAvailable?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.ResetToolbar:
                            ResetToolbar?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ShowToolbar:
                            ShowToolbar?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.HideToolbar:
                            HideToolbar?.Invoke();
                            break;

                        // Hide and show map to true and false of one event. The file transfer,
                        // session type, chat, remote input, blacken screen and remote audio pairs
                        // below follow the same pattern.
                        case UIEventsFromRenderingEngine.HideRemoteCursor:
                            UpdateIsHideRemoteCursorActive?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.ShowRemoteCursor:
                            UpdateIsHideRemoteCursorActive?.Invoke(this, false);
                            break;

                        case UIEventsFromRenderingEngine.EnableFileTransfer:
                            UpdateCanSupportFileTransfer?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.DisableFileTransfer:
                            UpdateCanSupportFileTransfer?.Invoke(this, false);
                            break;

                        case UIEventsFromRenderingEngine.SessionTypeURS:
                            UpdateIsSessionURS?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.SessionTypeRS:
                            UpdateIsSessionURS?.Invoke(this, false);
                            break;

                        case UIEventsFromRenderingEngine.EnableChat:
                            UpdateIsChatEnabled?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.DisableChat:
                            UpdateIsChatEnabled?.Invoke(this, false);
                            break;

                        // Each quality event is forwarded as a separate signal; nothing in this
                        // class records which level is current.
                        case UIEventsFromRenderingEngine.ImageQuality100:
                            ImageQuality100?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageQuality75:
                            ImageQuality75?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageQuality50:
                            ImageQuality50?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageQuality25:
                            ImageQuality25?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageQualityAuto:
                            ImageQualityAuto?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageQualityAutoUnCheck:
                            UpdateAllowImageQualityAutoChange?.Invoke(this, false);
                            break;
                        case UIEventsFromRenderingEngine.ImageQualityAutoCheck:
                            UpdateAllowImageQualityAutoChange?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.FitToScreen:
                            FitToScreen?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ActualSize:
                            ActualSize?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.DisableRemoteInputActive:
                            UpdateIsDisableRemoteInputActive?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.DisableRemoteInputInactive:
                            UpdateIsDisableRemoteInputActive?.Invoke(this, false);
                            break;

                        // The not-supported events for remote input and for blacken screen are
                        // plain signals. They leave the matching active flags unchanged.
                        case UIEventsFromRenderingEngine.DisableRemoteInputNotSupported:
                            Logger.Info("Disable remote input not supported");
                            DisableRemoteInputNotSupported?.Invoke();
                            break;


                        case UIEventsFromRenderingEngine.BlackenScreenActive:
                            UpdateIsBlackenScreenActive?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.BlackenScreenInactive:
                            UpdateIsBlackenScreenActive?.Invoke(this, false);
                            break;

                        case UIEventsFromRenderingEngine.BlackenScreenNotSupported:
                            Logger.Info("Blacken screen not supported");
                            BlackenScreenNotSupported?.Invoke();
                            break;

                        // MainWindow is a WPF object bound to the UI thread, so this case works
                        // only when messages are dispatched on that thread. Otherwise the access
                        // throws and the catch below reports it. Unlike SwitchPresenter, this case
                        // does not check Application.Current or MainWindow for null.
                        case UIEventsFromRenderingEngine.FocusShiftDueToResizeAtRenderingEngine:
                            Application.Current.MainWindow.Activate();
                            Application.Current.MainWindow.Focus();
                            // Pop-ups are allowed again only after the window has been activated
                            // and focused.
                            UpdateCanShowPopUps?.Invoke(this, true);
                            break;


                        case UIEventsFromRenderingEngine.RemoteAudioInactive:
                            UpdateIsRemoteAudioActive?.Invoke(this, false);
                            break;

                        case UIEventsFromRenderingEngine.RemoteAudioActive:
                            UpdateIsRemoteAudioActive?.Invoke(this, true);
                            break;

                        case UIEventsFromRenderingEngine.MacAgentConnected:
                            Logger.Info("Mac agent connected");
                            MacAgentConnected?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.LinuxAgentConnected:
                            Logger.Info("Linux agent connected");
                            LinuxAgentConnected?.Invoke();
                            break;
                        // A reset reuses the video canvas event with IntPtr.Zero instead of a
                        // separate event.
                        case UIEventsFromRenderingEngine.ResetVideoCanvasHandle:
                            Logger.Info("ResetVideoCanvasHandle event received");
                            VideoCanvasHandleUpdatedEvent?.Invoke(this, IntPtr.Zero);
                            break;
                        case UIEventsFromRenderingEngine.TakeScreenshot:
                            TakeScreenshot?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.ShowControlRestrictionDialog:
                            ShowControlRestrictionDialog?.Invoke();
                            break;
                        // The zero handle goes to subscribers before
                        // CloseViewerEventFromRenderingEngine fires. The stored ToolbarProxyHandle
                        // keeps its old value, so later messages from the same toolbar still pass
                        // validation.
                        case UIEventsFromRenderingEngine.CloseViewer:
                            Logger.Info("CloseViewer event received");
                            UpdateToolbarProxyHandle(IntPtr.Zero);
                            CloseViewerEventFromRenderingEngine?.Invoke();
                            break;
                        // Closes the main window directly instead of raising an event of its own.
                        // The null-conditionals make the close a no-op when there is no
                        // application or main window.
                        case UIEventsFromRenderingEngine.SwitchPresenter:
                            Logger.Info("SwitchPresenter event received");
                            UpdateToolbarProxyHandle(IntPtr.Zero);
                            Application.Current?.MainWindow?.Close();
                            break;
                        case UIEventsFromRenderingEngine.AgentConnectionDown:
                            Logger.Info("AgentConnectionDown event received");
                            AgentConnectionDown?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.ShowCustomerInvitePage:
                            Logger.Info("ViewerConnectedToGateway event received");
                            ShowCustomerInvitePage?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentConnectedToGateway:
                            Logger.Info("AgentConnectedToGateway event received");
                            AgentConnectedToGateway?.Invoke();
                            break;
                        // Raises the combined started-or-resumed event, the same one the
                        // AgentStartedOrResumedScreenSharing case below raises.
                        case UIEventsFromRenderingEngine.AgentStartedScreenSharing:
                            Logger.Info("AgentStartedScreenSharing event received");
                            AgentStartedOrResumedScreenSharing?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentDeclinedScreenSharing:
                            Logger.Info("AgentDeclinedScreenSharing event received");
                            AgentDeclinedScreenSharing?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentPausedScreenSharing:
                            Logger.Info("AgentPausedScreenSharing event received");
                            AgentPausedScreenSharing?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentStartedOrResumedScreenSharing:
                            Logger.Info("AgentStartedOrResumedScreenSharing event received");
                            AgentStartedOrResumedScreenSharing?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentLeft:
                            Logger.Info("AgentLeft event received");
                            AgentLeft?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.AgentLoggingOff:
                            Logger.Info("AgentLoggingOff event received");
                            AgentLoggingOff?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.TechnicianConnectionDown:
                            Logger.Info("TechnicianConnectionDown event received");
                            TechnicianConnectionDown?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.ServerNotReachable:
                            Logger.Info("ServerNotReachable event received");
                            ServerNotReachable?.Invoke();
                            break;
                        // The four reboot events are forwarded one to one; their order is whatever
                        // the rendering engine sends, and no sequence is enforced here.
                        case UIEventsFromRenderingEngine.RebootInitiated:
                            Logger.Info("RebootInitiated event received");
                            RebootInitiated?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.RebootUnderProcess:
                            Logger.Info("RebootUnderProcess event received");
                            RebootUnderProcess?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.RebootDoneAndReconnecting:
                            Logger.Info("RebootDoneAndReconnecting event received");
                            RebootDoneAndReconnecting?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.RebootReconnected:
                            Logger.Info("RebootReconnected event received");
                            RebootReconnected?.Invoke();
                            break;
                        // Idle and timeout events are forwarded as plain signals; this class keeps
                        // no timer or session state for them.
                        case UIEventsFromRenderingEngine.NeedIdleSessionConfirmation:
                            Logger.Info("NeedIdleSessionConfirmation event received");
                            NeedIdleSessionConfirmation?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.SessionNotIdle:
                            Logger.Info("SessionNotIdle event received");
                            SessionNotIdle?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.SessionTimedOut:
                            Logger.Info("SessionTimedOut event received");
                            SessionTimedOut?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.InvalidSessionKey:
                            Logger.Info("InvalidSessionKey event received");
                            InvalidSessionKey?.Invoke();
                            break;
                        // Follows the same sequence as CloseViewer: subscribers learn of a zero
                        // toolbar handle, then ATTStopFromGateway fires, and the stored handle
                        // stays unchanged.
                        case UIEventsFromRenderingEngine.ATTStopFromGateway:
                            Logger.Info("ATTStopFromGateway event received");
                            UpdateToolbarProxyHandle(IntPtr.Zero);
                            ATTStopFromGateway?.Invoke();
                            break;
                        case UIEventsFromRenderingEngine.OpenEnterAdminCredentialsDialog:
                            Logger.Info("OpenEnterAdminCredentialsDialog event received");
                            OpenEnterAdminCredentialsDialog?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ServiceConfirmSuccess:
                            Logger.Info("ServiceConfirmSuccess event received");
                            ServiceConfirmSuccess?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ServiceConfirmFailure:
                            Logger.Info("ServiceConfirmFailure event received");
                            ServiceConfirmFailure?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ServiceAgentInstallationSuccess:
                            Logger.Info("ServiceAgentInstallationSuccess event received");
                            ServiceAgentInstallationSuccess?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ServiceAgentInstallationFailure:
                            Logger.Info("ServiceAgentInstallationFailure event received");
                            ServiceAgentInstallationFailure?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.ImageAccessDenied:
                            Logger.Info("ImageAccessDenied event received");
                            ImageAccessDenied?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.BringAllWindowToForeground:
                            Logger.Info("BringAllWindowToForeground event received");
                            BringAllWindowToForeground?.Invoke();
                            break;
                        // The two recording events are forwarded without a log entry, unlike most
                        // of the session events above.
                        case UIEventsFromRenderingEngine.OnDemandSessionRecordingStarted:
                            OnDemandSessionRecordingStarted?.Invoke();
                            break;

                        case UIEventsFromRenderingEngine.OnDemandSessionRecordingStopped:
                            OnDemandSessionRecordingStopped?.Invoke();
                            break;


                        // Events the switch does not list are logged as errors and otherwise
                        // ignored.
                        default:
                            Logger.Error($"Unhandled UI event from RE: {ViewerEvent}");
                            break;
                    }
                }
                else
                {
                    // Only the event name is logged because event messages carry the enum value
                    // and no payload.
                    Logger.Fatal($"Message received from malicious handle:{ViewerEvent}");
                }
            }
            catch (Exception Ex)
            {
                // Subscriber exceptions end here too, so a throwing handler for any of these
                // events makes the crash handler request a relaunch.
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }
        #endregion

        #region Data Handling Functions
        /// <summary>
        /// To loads all text for UI controls
        /// </summary>
        /// <param name="ParsedMessage">Control captions.</param>       
        private void InitializeAllGlobalStrings(JObject ParsedMessage)
        {
            // Each line copies one payload string into Application.Current.Resources under the
            // same key. The assignments run in order, so a missing field throws at its own line.
            // The keys before it stay set, the ones after it are not written, and the success log
            // is skipped.
            try
            {
                //MenuItems
                Application.Current.Resources["ViewHeader"] = ParsedMessage["ViewHeader"].ToObject<string>();
                Application.Current.Resources["ActualSizeHeader"] = ParsedMessage["ActualSizeHeader"].ToObject<string>();
                Application.Current.Resources["FitToScreenHeader"] = ParsedMessage["FitToScreenHeader"].ToObject<string>();
                Application.Current.Resources["ImageQualityHeader"] = ParsedMessage["ImageQualityHeader"].ToObject<string>();
                Application.Current.Resources["ImageQuality100Header"] = ParsedMessage["ImageQuality100Header"].ToObject<string>();
                Application.Current.Resources["ImageQuality75Header"] = ParsedMessage["ImageQuality75Header"].ToObject<string>();
                Application.Current.Resources["ImageQuality50Header"] = ParsedMessage["ImageQuality50Header"].ToObject<string>();
                Application.Current.Resources["ImageQuality25Header"] = ParsedMessage["ImageQuality25Header"].ToObject<string>();
                Application.Current.Resources["ImageQualityAutoHeader"] = ParsedMessage["ImageQualityAutoHeader"].ToObject<string>();
                Application.Current.Resources["SessionHeader"] = ParsedMessage["SessionHeader"].ToObject<string>();
                Application.Current.Resources["ShareMyScreenHeader"] = ParsedMessage["ShareMyScreenHeader"].ToObject<string>();
                Application.Current.Resources["InviteTechnicianHeader"] = ParsedMessage["InviteTechnicianHeader"].ToObject<string>();
                Application.Current.Resources["ChooseMonitorHeader"] = ParsedMessage["ChooseMonitorHeader"].ToObject<string>();
                Application.Current.Resources["HideRemoteCursorHeader"] = ParsedMessage["HideRemoteCursorHeader"].ToObject<string>();
                Application.Current.Resources["ShowRemoteCursorHeader"] = ParsedMessage["ShowRemoteCursorHeader"].ToObject<string>();
                Application.Current.Resources["EnableRemoteAudioHeader"] = ParsedMessage["EnableRemoteAudioHeader"].ToObject<string>();
                Application.Current.Resources["DisableRemoteAudioHeader"] = ParsedMessage["DisableRemoteAudioHeader"].ToObject<string>();
                Application.Current.Resources["SendClipboardKeystrokesHeader"] = ParsedMessage["SendClipboardKeystrokesHeader"].ToObject<string>();
                Application.Current.Resources["RemotePrintHeader"] = ParsedMessage["RemotePrintHeader"].ToObject<string>();
                Application.Current.Resources["RequestControlHeader"] = ParsedMessage["RequestControlHeader"].ToObject<string>();
                Application.Current.Resources["GiveUpControlHeader"] = ParsedMessage["GiveUpControlHeader"].ToObject<string>();
                Application.Current.Resources["ElevateToAdminHeader"] = ParsedMessage["ElevateToAdminHeader"].ToObject<string>();
                Application.Current.Resources["SendCADHeader"] = ParsedMessage["SendCADHeader"].ToObject<string>();
                Application.Current.Resources["NativeVoiceOrVideoCallHeader"] = ParsedMessage["NativeVoiceOrVideoCallHeader"].ToObject<string>();
                Application.Current.Resources["ChatHeader"] = ParsedMessage["ChatHeader"].ToObject<string>();
                Application.Current.Resources["FileTransferHeader"] = ParsedMessage["FileTransferHeader"].ToObject<string>();
                Application.Current.Resources["ScreenshotHeader"] = ParsedMessage["ScreenshotHeader"].ToObject<string>();
                Application.Current.Resources["ToolsHeader"] = ParsedMessage["ToolsHeader"].ToObject<string>();
                Application.Current.Resources["BlackenScreenHeader"] = ParsedMessage["BlackenScreenHeader"].ToObject<string>();
                Application.Current.Resources["UnblankScreenHeader"] = ParsedMessage["UnblankScreenHeader"].ToObject<string>();
                Application.Current.Resources["DisableRemoteInputHeader"] = ParsedMessage["DisableRemoteInputHeader"].ToObject<string>();
                Application.Current.Resources["EnableRemoteInputHeader"] = ParsedMessage["EnableRemoteInputHeader"].ToObject<string>();
                Application.Current.Resources["RebootHeader"] = ParsedMessage["RebootHeader"].ToObject<string>();
                Application.Current.Resources["SafeModeRebootHeader"] = ParsedMessage["SafeModeRebootHeader"].ToObject<string>();
                Application.Current.Resources["LockComputerHeader"] = ParsedMessage["LockComputerHeader"].ToObject<string>();
                Application.Current.Resources["ExitViewerHeader"] = ParsedMessage["ExitViewerHeader"].ToObject<string>();
                Application.Current.Resources["ScreenshotPromptMessage"] = ParsedMessage["ScreenshotPromptMessage"].ToObject<string>();
                Application.Current.Resources["SaveAs"] = ParsedMessage["SaveAs"].ToObject<string>();
                Application.Current.Resources["CopyToClipboard"] = ParsedMessage["CopyToClipboard"].ToObject<string>(); 
                Application.Current.Resources["Copy"] = ParsedMessage["Copy"].ToObject<string>();
                Application.Current.Resources["LinkCopied"] = ParsedMessage["LinkCopied"].ToObject<string>();
                Application.Current.Resources["CopyFailed"] = ParsedMessage["CopyFailed"].ToObject<string>();
                Application.Current.Resources["Send"] = ParsedMessage["Send"].ToObject<string>();
                Application.Current.Resources["EnterEmailPlaceholder"] = ParsedMessage["EnterEmailPlaceholder"].ToObject<string>();
                Application.Current.Resources["EnterTechnicianEmail"] = ParsedMessage["EnterTechnicianEmail"].ToObject<string>();
                Application.Current.Resources["InvalidEmail"] = ParsedMessage["InvalidEmail"].ToObject<string>();
                Application.Current.Resources["Cancel"] = ParsedMessage["Cancel"].ToObject<string>();

                Application.Current.Resources["CustomerInviteDialogGuideMsg1"] = ParsedMessage["CustomerInviteDialogGuideMsg1"].ToObject<string>();
                Application.Current.Resources["CustomerInviteDialogGuideMsg3"] = ParsedMessage["CustomerInviteDialogGuideMsg3"].ToObject<string>();
                Application.Current.Resources["InviteCustomer"] = ParsedMessage["InviteCustomer"].ToObject<string>();
                Application.Current.Resources["EnterCustomerEmail"] = ParsedMessage["EnterCustomerEmail"].ToObject<string>();
                Application.Current.Resources["InviteViaEmailNote"] = ParsedMessage["InviteViaEmailNote"].ToObject<string>();
                Application.Current.Resources["PleaseWait"] = ParsedMessage["PleaseWait"].ToObject<string>();
                Application.Current.Resources["StartingSupportSession"] = ParsedMessage["StartingSupportSession"].ToObject<string>();
                Application.Current.Resources["WaitingForSessionConfirmation"] = ParsedMessage["WaitingForSessionConfirmation"].ToObject<string>();
                Application.Current.Resources["CustomerDeniedScreenSharingRequest"] = ParsedMessage["CustomerDeniedScreenSharingRequest"].ToObject<string>();
                Application.Current.Resources["CustomerPausedScreenSharing"] = ParsedMessage["CustomerPausedScreenSharing"].ToObject<string>();
                Application.Current.Resources["EndSession"] = ParsedMessage["EndSession"].ToObject<string>();
                Application.Current.Resources["CustomerLeftTheSession"] = ParsedMessage["CustomerLeftTheSession"].ToObject<string>();
                Application.Current.Resources["SessionTerminatedDueToInactivity"] = ParsedMessage["SessionTerminatedDueToInactivity"].ToObject<string>();
                Application.Current.Resources["Yes"] = ParsedMessage["Yes"].ToObject<string>();
                Application.Current.Resources["No"] = ParsedMessage["No"].ToObject<string>();
                Application.Current.Resources["Or"] = ParsedMessage["Or"].ToObject<string>();
                // The separator is built here rather than sent. With "Or" set to "or", the
                // resource becomes a run of dashes, a space, "or", a space and another run of
                // dashes. The "Or" field is read a second time for this, after the plain "Or"
                // resource above.
                Application.Current.Resources["CustomerInvitePageOrSeparator"] = "----------------------------------------------------- " + ParsedMessage["Or"].ToObject<string>() + " -----------------------------------------------------"  ;
                Application.Current.Resources["ProductName"] = ParsedMessage["ProductName"].ToObject<string>();
                
                Application.Current.Resources["YourSessionWithCustomerHasEnded"] = ParsedMessage["YourSessionWithCustomerHasEnded"].ToObject<string>();
                Application.Current.Resources["LeaveFeedback"] = ParsedMessage["LeaveFeedback"].ToObject<string>();
               // Reached only if every field above was present and converted to a string.
               Logger.Info("Menu items headers initiated");
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To update menu items as per the data
        /// </summary>
        /// <param name="ParsedData">Data from rendering engine</param>
        private void HandleElevationDetails(JObject ParsedData)
        {
            try
            {
                Logger.Info("Handling Elevation details");
                // The two flags are raised in order. If "IsAssistRunningAsService" is missing,
                // neither event fires; if only "IsAgentUp" is missing, the first event has already
                // fired when the exception is thrown.
                UpdateIsAssistRunningAsService?.Invoke(this, ParsedData["IsAssistRunningAsService"].ToObject<bool>());
                UpdateIsAgentUp?.Invoke(this, ParsedData["IsAgentUp"].ToObject<bool>()) ;
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To updates default captions for menu items from Rendering Engine
        /// </summary>
        /// <param name="ParsedData">Control captions.</param>       
        private void SetControlCaptions(JObject ParsedData)
        {
            try
            {
                Logger.Info("Setting Control Captions");
                // These six events match UpdateControlProperties in fields and order. A missing
                // field stops the sequence at that point, and the events before it stay raised.
                UpdateIsChooseMonitorEnabled?.Invoke(this, ParsedData["EnableChooseMonitor"].ToObject<bool>());
                UpdateIsHideRemoteCursorActive?.Invoke(this, ParsedData["IsHideRemoteCursorActive"].ToObject<bool>());
                UpdateIsControlAvailable?.Invoke(this, ParsedData["IsTechieHavingControl"].ToObject<bool>());
                UpdateIsBlackenScreenActive?.Invoke(this, ParsedData["IsBlackenScreenActive"].ToObject<bool>());
                UpdateIsDisableRemoteInputActive?.Invoke(this, ParsedData["IsDisableRemoteInputActive"].ToObject<bool>());
                UpdateAllowImageQualityAutoChange?.Invoke(this, ParsedData["UnCheckImageQualityAuto"].ToObject<bool>());
                // Actual size wins when both flags are true, and when both are false neither view
                // event fires and the view mode is left alone. "CheckFitToScreenAndUncheckOthers"
                // is read only when the first flag is false, so it may be absent otherwise.
                if (ParsedData["CheckActualSizeAndUncheckOthers"].ToObject<bool>())
                {
                    ActualSize?.Invoke();
                }
                else if (ParsedData["CheckFitToScreenAndUncheckOthers"].ToObject<bool>())
                {
                    FitToScreen?.Invoke();
                }
                // Read last, so a missing field here fails only after all the state and view
                // events above have been raised.
                UpdateCanSupportNativeVoiceOrVideoCall?.Invoke(this, ParsedData["NativeVoiceOrVideoCallVisibility"].ToObject<bool>());
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To properties for available menu items based on the data received from rendering engine.
        /// </summary>
        /// <param name="ParsedData">Control properties.</param>       
        private void UpdateControlProperties(JObject ParsedData)
        {
            try
            {
                Logger.Info("Updating Control Properties");
                // Reads the same six state fields as SetControlCaptions, but leaves out the view
                // mode and the voice or video visibility. The view mode is therefore never touched
                // by this message.
                UpdateIsChooseMonitorEnabled?.Invoke(this, ParsedData["EnableChooseMonitor"].ToObject<bool>());
                UpdateIsHideRemoteCursorActive?.Invoke(this, ParsedData["IsHideRemoteCursorActive"].ToObject<bool>());
                UpdateIsControlAvailable?.Invoke(this, ParsedData["IsTechieHavingControl"].ToObject<bool>());
                UpdateIsBlackenScreenActive?.Invoke(this, ParsedData["IsBlackenScreenActive"].ToObject<bool>());
                UpdateIsDisableRemoteInputActive?.Invoke(this, ParsedData["IsDisableRemoteInputActive"].ToObject<bool>());
                UpdateAllowImageQualityAutoChange?.Invoke(this, ParsedData["UnCheckImageQualityAuto"].ToObject<bool>());
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// Enables or disables the session menu as one block. With "Enable" true, the feature flags
        /// come from the payload and chat is always turned on. With it false, no other field is
        /// read and fixed values are sent: every feature off, the agent marked down and the service
        /// flag set true.
        /// </summary>
        private void CheckAndEnableDisableMenuItems(JObject ParsedData)
        {
            try
            {
                Logger.Info("Checking and enabling and disabling MenuItems");
                if (ParsedData["Enable"].ToObject<bool>())
                {
                    // The general enable event fires first in both branches, before any individual
                    // feature flag.
                    UpdateEnableMenuItems?.Invoke(this, true);
                    UpdateIsChooseMonitorEnabled?.Invoke(this, ParsedData["EnableChooseMonitor"].ToObject<bool>());
                    UpdateIsChatEnabled?.Invoke(this, true);
                    UpdateCanSupportRemotePrint?.Invoke(this,ParsedData["EnableRemotePrint"].ToObject<bool>());
                    UpdateCanSupportNativeVoiceOrVideoCall?.Invoke(this ,ParsedData["EnableNativeVoiceOrVideoCall"].ToObject<bool>());
                    UpdateCanSupportFileTransfer?.Invoke(this ,ParsedData["EnableFileTransfer"].ToObject<bool>());
                    // These two flags are the same pair that HandleElevationDetails forwards; here
                    // they are read from the menu message instead.
                    UpdateIsAssistRunningAsService?.Invoke(this, ParsedData["IsAssistRunningAsService"].ToObject<bool>());
                    UpdateIsAgentUp?.Invoke(this, ParsedData["IsAgentUp"].ToObject<bool>()) ;
                }
                else
                {
                    UpdateEnableMenuItems?.Invoke(this, false);
                    UpdateIsChatEnabled?.Invoke(this, false);
                    UpdateIsChooseMonitorEnabled?.Invoke(this, false);
                    UpdateCanSupportRemotePrint?.Invoke(this, false);
                    UpdateCanSupportNativeVoiceOrVideoCall?.Invoke(this, false);
                    UpdateCanSupportFileTransfer?.Invoke(this, false);
                    // The disabled path reports the service flag as true, not false, while all the
                    // feature flags go false.
                    UpdateIsAssistRunningAsService?.Invoke(this, true);
                    UpdateIsAgentUp?.Invoke(this, false);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To update proxy server details if exists when rendering engine starts.
        /// </summary>
        /// <param name="ParsedData">Control properties.</param>       
        private void UpdateProxyServerDetails(JObject ParsedData)
        {
            try
            {
                Logger.Info("Updating Proxy Details");
                // In the true branch "IsProxyGiven" is read a second time, so the event below
                // always receives true.
                if (ParsedData["IsProxyGiven"].ToObject<bool>())
                {
                    UpdateIsProxyGiven?.Invoke(this, ParsedData["IsProxyGiven"].ToObject<bool>());
                    UpdateProxyPort?.Invoke(this, ParsedData["ProxyPort"].ToObject<int>());
                    UpdateProxyHost?.Invoke(this, ParsedData["ProxyHost"].ToObject<string>());
                    UpdateProxyPassword?.Invoke(this, ParsedData["ProxyPassword"].ToObject<string>());
                    UpdateProxyUserName?.Invoke(this, ParsedData["ProxyUserName"].ToObject<string>());
                    // Reconnect is requested only after all five values are sent. A missing field
                    // throws before this line, so no reconnect happens and subscribers keep a
                    // partial set of values.
                    ReconnectHttpClient?.Invoke();
                }
                else
                {
                    // Without a proxy, every setting is cleared to 0 or an empty string.
                    // Subscribers therefore drop any earlier proxy values before the reconnect
                    // below.
                    UpdateIsProxyGiven?.Invoke(this, false);
                    UpdateProxyPort?.Invoke(this, 0);
                    UpdateProxyHost?.Invoke(this, "");
                    UpdateProxyPassword?.Invoke(this, "");
                    UpdateProxyUserName?.Invoke(this, "");
                    ReconnectHttpClient?.Invoke();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        #endregion End of Data Handling Functions

        #region Event Handling Functions
        /// <summary>
        /// To updates Toolbar proxy handler
        /// </summary>
        /// <param name="ToolbarProxyHandle">ToolbarProxy</param>
        private void UpdateToolbarProxyHandle(IntPtr ToolbarProxyHandle)
        {
            try
            {
                Logger.Info("Updating toolbar proxy handle");
                // The parameter shares its name with the ToolbarProxyHandle property and hides it.
                // This method therefore only informs subscribers and never changes the value used
                // for sender checks.
                ToolbarProxyHandleUpdatedEvent?.Invoke(this, ToolbarProxyHandle);

            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// To updates VideoCanvas handler
        /// </summary>
        /// <param name="VideoCanvasHandle">VideoCanvasHandle</param>
        private void UpdateVideoCanvasHandle(IntPtr VideoCanvasHandle)
        {
            try
            {
                Logger.Info("Updating VideoCanvas handle");
                // Forwards the handle without storing it; the class keeps no copy of the video
                // canvas handle.
                VideoCanvasHandleUpdatedEvent?.Invoke(this, VideoCanvasHandle);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// Reports a restarted rendering engine to subscribers while IsHostedWindowLoaded is held
        /// false. A restart report handled during that window is ignored, and afterwards the flag
        /// is set back to true whatever the subscribers did with it.
        /// </summary>
        private void HandleRenderingEngineCrash(IntPtr NewRenderingEngineHandle)
        {
            try
            {
                Logger.Warning("Handling RE crash");
                // Cleared before the event is raised, so the "UpdateRenderingEngineHandle" branch
                // skips any report that arrives while the subscribers run.
                IsHostedWindowLoaded = false;
                RenderingEngineCrashEvent?.Invoke(this, NewRenderingEngineHandle);
                // Skipped when a subscriber throws. In that case the flag stays false and later
                // restart reports are ignored until something outside sets it again.
                IsHostedWindowLoaded = true;
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// Lets an outside caller ask every subscriber to detach itself. The events declared here
        /// keep any handler those subscribers do not remove.
        /// </summary>
        public void TriggerUnsubscribeAllEvents()
        {
            try
            {
                // Multicast invocation stops at the first subscriber that throws, so the
                // subscribers after it are not reached and the exception goes to the crash
                // handler.
                UnsubscribeAllEvents?.Invoke();
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        #endregion
    }
}
