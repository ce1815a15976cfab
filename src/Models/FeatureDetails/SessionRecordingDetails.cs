/*
 * Holds the session-recording state: the recording type, record status and on-demand status, plus
 * whether the on-demand recording control can be shown. The constructor sets defaults, subscribes
 * to start and stop events from the rendering-engine processor and to agent feature updates, and
 * then parses the session-properties JSON string, so the JSON values overwrite the defaults. Start
 * and stop events change only the on-demand status, raise UpdatedSessionProperties and post a user
 * notification through the main view model. UnsubscribeAllEvents from the processor detaches every
 * handler, and failures are logged, with the agent-feature handler also calling the crash handler.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels.Commands;
using System.Windows;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class SessionRecordingDetails : ViewModelBase
    {
        #region Constructor
        public SessionRecordingDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                       AgentDetails.AgentDetails AgentDetails,
                                       string SessionProperties)
        {
            try
            {
                // These defaults remain whenever the JSON lacks a key, lacks the representation or
                // session_props object, or cannot be parsed.
                RecordStatus = RecordStatus.NotConfigured;
                RecordingType = RecordingType.Disabled;
                OnDemandSessionRecordingStatus = OnDemandSessionRecordingStatus.NotStartedOrPaused;
                IsOnDemandSessionRecordingSupportedByAgent = false;
                // The backing field is already null, so this assignment raises no change
                // notification.
                IsRecordingPaused = null;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.AgentDetails = AgentDetails;
                this.RenderingEngineMsgsProcessor.OnDemandSessionRecordingStarted += RenderingEngineMsgsProcessor_OnDemandSessionRecordingStarted;
                this.RenderingEngineMsgsProcessor.OnDemandSessionRecordingStopped += RenderingEngineMsgsProcessor_OnDemandSessionRecordingStopped;
                this.AgentDetails.CPFeaturesUpdated += AgentDetails_CPFeaturesUpdated;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // Parsing runs after the subscriptions, so a parse failure, which is only logged,
                // still leaves the handlers attached.
                ParseAndUpdateSessionProperties(SessionProperties);
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion Constructor

        #region Event Publisher
        /// <summary>
        /// Raised only by the start and stop handlers, after they change
        /// OnDemandSessionRecordingStatus, which raises no property-change notification of its own.
        /// ParseAndUpdateSessionProperties does not raise it.
        /// </summary>
        public event Action UpdatedSessionProperties;
        #endregion Event Publisher

        #region Private Methods
        private void SetCanIShowThisFeature()
        {
            try
            {
                // The && binds tighter than "or" inside the pattern: the rule is (Enabled or
                // StorageFull) and OnDemand, the two states SessionRecordingCommand acts on. For
                // example, StorageFull with OnDemand gives true, and StorageFull with Disabled
                // gives false.
                CanIShowThisFeature = RecordStatus is RecordStatus.Enabled or RecordStatus.StorageFull && RecordingType is RecordingType.OnDemand;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
       
        #endregion Private Methods

        #region RenderingEngineMsgsProcessor UnsubscribeAllEvents
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.OnDemandSessionRecordingStarted -= RenderingEngineMsgsProcessor_OnDemandSessionRecordingStarted;
                this.RenderingEngineMsgsProcessor.OnDemandSessionRecordingStopped -= RenderingEngineMsgsProcessor_OnDemandSessionRecordingStopped;
                this.AgentDetails.CPFeaturesUpdated -= AgentDetails_CPFeaturesUpdated;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion RenderingEngineMsgsProcessor UnsubscribeAllEvents

        #region Parse Public Methods
        /// <summary>
        /// Reads Key from SessionProps as an int and converts it to TEnum. When the key is missing
        /// or the value cannot be read as an int, it returns Value, the caller's current setting,
        /// so an absent key leaves the property unchanged. Enum.ToObject accepts any int, including
        /// values that name no member of TEnum.
        /// </summary>
        private TEnum GetEnumValue<TEnum>(Newtonsoft.Json.Linq.JObject SessionProps,
                                          string Key,
                                          TEnum Value)
            where TEnum : struct
        {
            try
            {
                if (SessionProps.ContainsKey(Key))
                    return (TEnum)Enum.ToObject(typeof(TEnum),
                                                SessionProps[Key].ToObject<int>());
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }

            return Value;
        }

        public void ParseAndUpdateSessionProperties(string SessionProperties)
        {
            try
            {
                // The input is compared with the APIRequestFailed application resource string,
                // which marks a failed request, and in that case nothing changes. A null input
                // throws on Equals, and the catch logs it.
                if (SessionProperties.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    Logger.Fatal("Session properties API failed");
                    return;
                }
                Newtonsoft.Json.Linq.JObject parsedJson = Newtonsoft.Json.Linq.JObject.Parse(SessionProperties);

                // The expected shape is representation.session_props. If either level is missing,
                // the method returns before SetCanIShowThisFeature and keeps all earlier values
                // and the earlier visibility.
                if (!parsedJson.ContainsKey("representation")) return;
                Newtonsoft.Json.Linq.JObject representation = parsedJson["representation"].ToObject<Newtonsoft.Json.Linq.JObject>();

                if (!representation.ContainsKey("session_props")) return;
                Newtonsoft.Json.Linq.JObject sessionProps = representation["session_props"].ToObject<Newtonsoft.Json.Linq.JObject>();

                // Each field is passed its current value as the fallback, so JSON with only
                // record_status changes that field and keeps the other two. For example,
                // record_status holding the underlying value of StorageFull and recording_type
                // holding that of OnDemand makes the feature visible.
                RecordingType = GetEnumValue(sessionProps, "recording_type", RecordingType);
                RecordStatus = GetEnumValue(sessionProps, "record_status", RecordStatus);
                OnDemandSessionRecordingStatus = GetEnumValue(sessionProps, "on_demand_session_recording_status", OnDemandSessionRecordingStatus);
                // Visibility is recomputed only after all three fields are read, because it
                // depends on both RecordStatus and RecordingType.
                SetCanIShowThisFeature();
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion Parse Public Methods

        #region AgentDetails Event Handlers and Private Methods
        /// <summary>
        /// Sets the support flag to true when the agent's feature list contains an entry named
        /// on_demand_session_recording. Nothing here sets it back to false, so once true it stays
        /// true for this instance.
        /// </summary>
        private void AgentDetails_CPFeaturesUpdated()
        {
            try
            {
                Logger.Info("CP Feature Updated to Recording Details");
                if (AgentDetails.CPFeaturesList.Exists((CPFeature) =>
                                                       {
                                                           return (CPFeature.name == "on_demand_session_recording");
                                                       }))
                    IsOnDemandSessionRecordingSupportedByAgent = true;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, null);
            }
        }
        #endregion AgentDetails Event Handlers and Private Methods

        #region RenderingEngineMsgsProcessor Event Handlers
        /// <summary>
        /// The status and the event come before the notification, so they still take effect if the
        /// main-view-model or resource lookup throws. If the main window's DataContext is not a
        /// MainViewModel, the as-cast yields null, and the catch logs the resulting exception.
        /// </summary>
        private void RenderingEngineMsgsProcessor_OnDemandSessionRecordingStarted()
        {
            try
            {
                OnDemandSessionRecordingStatus = OnDemandSessionRecordingStatus.Started;
                UpdatedSessionProperties?.Invoke();
                //  Raise Notification
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Info,
                                                                                         Application.Current.Resources["Notify.SessionRecording.Started"].ToString(),
                                                                                         HyperlinkID.DefaultHyperlinkCommand);
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }

        /// <summary>
        /// Stopping returns the status to NotStartedOrPaused, the same value the constructor starts
        /// with, and the notification uses the Paused resource text.
        /// </summary>
        private void RenderingEngineMsgsProcessor_OnDemandSessionRecordingStopped()
        {
            try
            {
                OnDemandSessionRecordingStatus = OnDemandSessionRecordingStatus.NotStartedOrPaused;
                UpdatedSessionProperties?.Invoke();
                //  Raise Notification
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Info,
                                                                                         Application.Current.Resources["Notify.SessionRecording.Paused"].ToString(),
                                                                                         HyperlinkID.DefaultHyperlinkCommand);
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion RenderingEngineMsgsProcessor Event Handlers

        #region Properties
        private readonly RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor;
        private readonly AgentDetails.AgentDetails AgentDetails;
        /// <summary>
        /// The setters are private, so these three change only through parsing or the start and
        /// stop handlers, and none of them calls OnPropertyChanged.
        /// </summary>
        public RecordStatus RecordStatus { get; private set; }
        public RecordingType RecordingType { get; private set; }
        public OnDemandSessionRecordingStatus OnDemandSessionRecordingStatus { get; private set; }

        private bool _CanIShowThisFeature;
        /// <summary>
        /// Derived by SetCanIShowThisFeature from RecordStatus and RecordingType, and not
        /// recalculated by the start and stop handlers.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get
            {
                return _CanIShowThisFeature;
            }
            set
            {
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }

        /// <summary>
        /// Set to false in the constructor and raised to true by AgentDetails_CPFeaturesUpdated;
        /// this class does not use it in CanIShowThisFeature.
        /// </summary>
        public bool IsOnDemandSessionRecordingSupportedByAgent { get; private set; }

        private bool? _IsRecordingPaused;
        public bool? IsRecordingPaused
        {
            get
            {
                return _IsRecordingPaused;
            }
            set
            {
                // Compares two nullable values by hand: notification fires when one side is null
                // and the other is not, or when both hold different values. For example, null to
                // false notifies, false to false does not, and true to null notifies.
                if (((_IsRecordingPaused == null) &&
                     (value != null)) ||
                    ((_IsRecordingPaused != null) &&
                     (value == null)) ||
                    ((_IsRecordingPaused != null) &&
                     (value != null) &&
                     (!_IsRecordingPaused.Value.Equals(value.Value))))
                {
                    _IsRecordingPaused = value;
                    OnPropertyChanged(nameof(IsRecordingPaused));
                }
            }
        }
        #endregion Properties
    }
}
