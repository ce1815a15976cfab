/*
 * Drives the main viewer window around a separately spawned rendering engine. The constructor
 * blocks on a session configuration request, fills SessionDetails from it, builds the shared
 * helpers and subscribes to the message processor. LaunchRenderingEngine must run next: it spawns
 * the process and creates the navigation services the handlers use. Engine messages reach
 * HandleParsedMessageFromRenderingEngine through the listener, pass to the processor, and come
 * back as events that switch the current view and send protocol strings back. The handlers share
 * window handles, elevation, crash and summary flags and a recording timer, and a close event from
 * the engine unwinds every subscription.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using System.ComponentModel;

using Serilog;
using Newtonsoft.Json.Linq;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Stores;
using ViewerUI.Resources;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.Services.Navigation;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Notifications;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.SystemKeyboardEventsCapturer;

using System.Windows.Threading;
using ViewerUI.Models.FeatureDetails;

namespace ViewerUI.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised when screen sharing starts, unless the engine has crashed before. It carries the
        /// moment to count from: the stored SessionDetails.SharingStartedTime when this UI was
        /// relaunched after a crash, otherwise the current local time.
        /// </summary>
        public event EventHandler<DateTime> StartSessionDurationTimer;
        /// <summary>
        /// Carries true when the engine reports that the admin credentials validated. It carries
        /// false when validation fails or when the continue step returns error code 1223.
        /// </summary>
        public event EventHandler<bool> NotifyEnterAdminCredentialsResult;

        /// <summary>
        /// Raised on each path that ends sharing here: the engine closing the viewer, the agent
        /// leaving, an idle timeout and the end-session path.
        /// </summary>
        public event Action StopSessionDurationTimer;
        public event Action PopulateSessionSummaryDetailsEvent;
        /// <summary>
        /// Raised at the end of teardown, after the processor has been asked to drop its
        /// subscriptions, so subscribers with their own subscriptions can detach as well.
        /// </summary>
        public event Action UnsubscribeAllEvents;
        /// <summary>
        /// Raised only from the close-viewer handler, after the session clock is stopped and the
        /// listener is destroyed, so the streamer view can release the engine window.
        /// </summary>
        public event Action UnloadRenderingEngineFromStreamerView;
        /// <summary>
        /// Raised when the agent reaches the gateway and when sharing starts, since both mean the
        /// customer has joined.
        /// </summary>
        public event Action StopCustomerJoinDurationTimer;

        private Helpers.MenuItemsCommandsHelper _MenuItemsCommandsHelper;
        /// <summary>
        /// Holds the credentials dialog most recently opened or reused. Closing the dialog does not
        /// clear it, so the null checks below only cover the case where no dialog has been opened
        /// yet.
        /// </summary>
        private Dialogs.EnterAdminCredentials EnterAdminCredentials;

        /// <summary>
        /// Counts crash events received since construction. HasRenderingEngineCrashedBefore turns
        /// true at the first one.
        /// </summary>
        private int RenderingEngineCrashCount { get; set; }
        /// <summary>
        /// Set when the technician side drops. It is cleared at the next start of sharing that
        /// navigates to the streamer view, and at that point it triggers a fresh fetch of session
        /// properties for on-demand recording.
        /// </summary>
        private bool WasTechnicianConnectionDown;

        /// <summary>
        /// Ticks once a second on the UI dispatcher. It is created stopped and
        /// ResumeSessionRecordingTimer starts it; each tick counts only while IsRecordingPaused is
        /// false.
        /// </summary>
        private readonly DispatcherTimer SessionRecordingTimer;
        /// <summary>
        /// Total recorded time shown in the tooltip. StopSessionRecordingTimer does not reset it,
        /// so recording resumed later keeps counting from the earlier total.
        /// </summary>
        private TimeSpan SessionRecordingTimeSpan;
        private string _RemoteSystemDetailsTooltip;

        public NavigationStore NavigationStore { get; private set; }
        public SessionDetails SessionDetails { get; private set; }
        public Models.AgentDetails.AgentDetails AgentDetails { get; private set; }
        public Models.LicenseDetails.LicenseManager LicenseManager { get; private set; }
        public HttpClientService HttpClientService { get; private set; }
        public ProxyServerDetails ProxyServerDetails { get; private set; }
        public Helpers.RenderingEngineProcessHelper RenderingEngineProcessHelper { get; private set; }

        public ViewerUIStates ViewerUIStates { get; private set; }

        public SessionRecordingDetails SessionRecordingDetails { get; private set; }

        public Helpers.MenuItemsCommandsHelper MenuItemsCommandsHelper { get { return _MenuItemsCommandsHelper; } private set { _MenuItemsCommandsHelper = value; OnPropertyChanged("MenuItemsCommandsHelper"); } }
        public RenderingEngineListener RenderingEngineListener { get; private set; } 
        public RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; private set; }
        /// <summary>
        /// Read straight from the store. NavigationStore_CurrentViewModelChanged raises
        /// PropertyChanged for it so bindings follow each navigation. Many handlers below compare
        /// its runtime type to decide whether to act.
        /// </summary>
        public ViewModelBase CurrentViewModel { get { return NavigationStore.CurrentViewModel; } }
        public NotificationService NotificationService { get; private set; }
        public ChauffeurToRenderingEngine ChauffeurToRenderingEngine { get; private set; }
        public CommToRenderingEngineFormatter CommToRenderingEngineFormatter { get; private set; }

        public ViewerPermissions ViewerPermissions { get; set; }

        /// <summary>
        /// These stay null until LaunchRenderingEngine creates them, so every handler that
        /// navigates depends on that call having run after construction. A navigation before then
        /// throws inside the handler and lands in that handler's catch block.
        /// </summary>
        private NavigationService<StreamerViewModel> StreamerViewNavigationService { get; set; }
        private NavigationService<WaitingForConfirmationViewModel> WaitingForConfirmationViewNavigationService { get; set; }
        private NavigationService<ConfirmationDeniedViewModel> ConfirmationDeniedViewNavigationService { get; set; }
        private NavigationService<ScreenSharingPausedViewModel> ScreenSharingPausedViewNavigationService { get; set; }
        private NavigationService<ResizingFillViewModel> ResizingFillViewNavigationService { get; set; }
        private NavigationService<CustomerLeftViewModel> CustomerLeftViewNavigationService { get; set; }
        private NavigationService<TemporarilyLostConnectionViewModel> TemporarilyLostConnectionViewNavigationService { get; set; }
        private NavigationService<ServerNotReachableViewModel> ServerNotReachableViewNavigationService { get; set; }
        private NavigationService<SessionSummaryViewModel> SessionSummaryViewNavigationService { get; set; }
        private NavigationService<CustomerInviteViewModel> CustomerInviteViewNavigationService { get; set; }
        private NavigationService<CustomerRebootingViewModel> CustomerRebootingViewNavigationService { get; set; }
        private NavigationService<IdleSessionTimeoutViewModel> IdleSessionTimeoutViewNavigationService { get; set; }
        private NavigationService<InvalidSessionKeyViewModel> InvalidSessionKeyViewNavigationService { get; set; }
        private NavigationService<CustomerJoinDurationTimerExceededViewModel> CustomerJoinDurationTimerExceededViewNavigationService { get; set; }
        private NavigationService<ElevateToAdminModeStatusViewModel> ElevateToAdminModeStatusViewNavigationService { get; set; }
        private NavigationService<ScreenSharingBlockedDueToAdminLevelActionViewModel> ScreenSharingBlockedDueToAdminLevelActionViewNavigationService { get; set; }

        /// <summary>
        /// Set by the first crash event and never cleared. While true it blocks the customer invite
        /// page, the waiting-for-confirmation page and a second start of the session duration timer
        /// after the engine comes back.
        /// </summary>
        private bool HasRenderingEngineCrashedBefore { get; set; }
        /// <summary>
        /// Turned true the first time sharing starts. The end-session path uses it to pick the
        /// session summary view; while it is false, ending the session closes the main window
        /// instead.
        /// </summary>
        private bool CanMoveToSessionSummary { get; set; }

        /// <summary>
        /// The engine's window handle, set by the process helper and replaced on each crash event.
        /// It is zeroed when the engine closes the viewer or a session ends before sharing, which
        /// lets HandleCloseViewerUI close without asking. The keyboard path also compares it to the
        /// foreground window.
        /// </summary>
        internal IntPtr RenderingEngineHandle = IntPtr.Zero;
        /// <summary>
        /// Reported by the engine. HandleCloseViewerUI asks for end-session confirmation only when
        /// both this handle and RenderingEngineHandle are non-zero.
        /// </summary>
        private IntPtr ToolbarProxyHandle = IntPtr.Zero;
        /// <summary>
        /// The engine's video canvas window. It is accepted as a valid foreground window for
        /// keyboard forwarding, alongside the engine window and the active main window.
        /// </summary>
        private IntPtr VideoCanvasHandle = IntPtr.Zero;

        public string RemoteSystemDetailsTooltip
        {
            get
            {
                return _RemoteSystemDetailsTooltip;
            }
            set
            {
                // The recording timer and the stop path write this often, so the check limits
                // PropertyChanged to real text changes. For example, writing the plain
                // device-details text while it is already shown raises nothing.
                if (_RemoteSystemDetailsTooltip != value)
                {
                    _RemoteSystemDetailsTooltip = value;
                    OnPropertyChanged("RemoteSystemDetailsTooltip");
                }
            }
        }

        /// <summary>
        /// True from a successful credential validation until sharing starts again, the service
        /// confirmation fails, or the service agent install reports success or failure. While true,
        /// a drop on the agent side leaves the elevation status view on screen instead of showing
        /// the lost-connection view.
        /// </summary>
        public bool isElevateToAdminModeInProgress { get; set; }

        /// <summary>
        /// Runs two HTTP requests and waits on their results on the calling thread, so construction
        /// blocks until the server answers. If the configuration request fails, the main window is
        /// closed and the method returns with the later properties still null. Any exception is
        /// only logged, which can likewise leave the object part built.
        /// </summary>
        public MainViewModel(NavigationStore NavigationStore, SessionDetails SessionDetails, ViewerUIStates ViewerUIStates, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, ChauffeurToRenderingEngine ChauffeurToRenderingEngine)
        {
            try
            {
                Logger.Info("Initializing MainViewModel");
                CanMoveToSessionSummary = false;
                this.NavigationStore = NavigationStore;
                this.NavigationStore.CurrentViewModelChanged += NavigationStore_CurrentViewModelChanged;

                this.SessionDetails = SessionDetails;
                this.ViewerUIStates = ViewerUIStates;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;

                // The proxy details are built first because HttpClientService takes them, together
                // with SessionDetails, for the requests it makes.
                ProxyServerDetails = new ProxyServerDetails(SessionDetails.WebServer, RenderingEngineMsgsProcessor);
                HttpClientService = new HttpClientService(this.SessionDetails, ProxyServerDetails);
                // The session configuration call is a POST with no payload or extra parameters.
                // Result blocks until it completes.
                Task<string> SessionConfigAPIResponse = HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SessionConfig, null, null, ContentType.PlainText, HttpMethodType.Post);

                // Parse the session configuration API response to populate the relevant the session details - gateway_server, file_transfer_gateway, key_valid_till
                if (!ParseSessionConfigAPIResponse(SessionConfigAPIResponse.Result))
                {
                    Logger.Fatal(message: "Session configuration API failed");
                    // Null-conditional calls, because there may be no application object or main
                    // window yet while this view model is being built.
                    Application.Current?.MainWindow?.Close();
                    return;
                }

                // Comes after parsing because IsSessionURS is known only once ParseSessionDetails
                // has read the session type.
                AgentDetails = new Models.AgentDetails.AgentDetails(RenderingEngineMsgsProcessor, SessionDetails.IsSessionURS);
                // The session properties fetched here seed the recording state. On a failed
                // request GetSessionPropsFromServer hands over an empty string.
                SessionRecordingDetails = new SessionRecordingDetails(RenderingEngineMsgsProcessor, AgentDetails, GetSessionPropsFromServer().Result);

                NotificationService = new NotificationService();
                CommToRenderingEngineFormatter = new CommToRenderingEngineFormatter();

                // Each subscription below has a matching removal. The close-viewer one is removed
                // in its own handler, UnsubscribeAllEvents as the last step of
                // RenderingEngineMsgsProcessor_UnsubscribeAllEvents, and the rest earlier in that
                // method. A new subscription needs a removal there too.
                this.RenderingEngineMsgsProcessor.CloseViewerEventFromRenderingEngine += RenderingEngineMsgsProcessor_CloseViewerEventFromRenderingEngine;
                this.RenderingEngineMsgsProcessor.ShowCustomerInvitePage += RenderingEngineMsgsProcessor_ShowCustomerInvitePage;
                this.RenderingEngineMsgsProcessor.AgentConnectedToGateway += RenderingEngineMsgsProcessor_AgentConnectedToGateway;
                this.RenderingEngineMsgsProcessor.AgentConnectionDown += RenderingEngineMsgsProcessor_AgentConnectionDown;
                this.RenderingEngineMsgsProcessor.AgentDeclinedScreenSharing += RenderingEngineMsgsProcessor_AgentDeclinedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentPausedScreenSharing += RenderingEngineMsgsProcessor_AgentPausedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentStartedOrResumedScreenSharing += RenderingEngineMsgsProcessor_AgentStartedOrResumedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentLeft += RenderingEngineMsgsProcessor_AgentLeft;
                this.RenderingEngineMsgsProcessor.AgentLoggingOff += RenderingEngineMsgsProcessor_AgentLoggingOff;
                this.RenderingEngineMsgsProcessor.TechnicianConnectionDown += RenderingEngineMsgsProcessor_TechnicianConnectionDown;
                this.RenderingEngineMsgsProcessor.ServerNotReachable += RenderingEngineMsgsProcessor_ServerNotReachable;
                this.RenderingEngineMsgsProcessor.RebootInitiated += RenderingEngineMsgsProcessor_RebootInitiated;
                this.RenderingEngineMsgsProcessor.RebootReconnected += RenderingEngineMsgsProcessor_RebootReconnected;
                this.RenderingEngineMsgsProcessor.NeedIdleSessionConfirmation += RenderingEngineMsgsProcessor_NeedIdleSessionConfirmation;
                this.RenderingEngineMsgsProcessor.SessionNotIdle += RenderingEngineMsgsProcessor_SessionNotIdle;
                this.RenderingEngineMsgsProcessor.SessionTimedOut += RenderingEngineMsgsProcessor_SessionTimedOut;
                this.RenderingEngineMsgsProcessor.InvalidSessionKey += RenderingEngineMsgsProcessor_InvalidSessionKey;
                this.RenderingEngineMsgsProcessor.ATTStopFromGateway += RenderingEngineMsgsProcessor_ATTStopFromGateway;
                this.RenderingEngineMsgsProcessor.OpenEnterAdminCredentialsDialog += RenderingEngineMsgsProcessor_OpenEnterAdminCredentialsDialog;
                this.RenderingEngineMsgsProcessor.RenderingEngineCrashEvent += RenderingEngineMsgsProcessor_RenderingEngineCrashEvent;
                this.RenderingEngineMsgsProcessor.NotifyUser += RenderingEngineMsgsProcessor_NotifyUser;
                this.RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent += RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent;
                this.RenderingEngineMsgsProcessor.VideoCanvasHandleUpdatedEvent += RenderingEngineMsgsProcessor_VideoCanvasHandleUpdatedEvent;
                this.RenderingEngineMsgsProcessor.ShowControlRestrictionDialog += RenderingEngineMsgsProcessor_ShowControlRestrictionDialog;
                this.RenderingEngineMsgsProcessor.HandleElevateToAdminModeViewerCredentialResponse += RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerCredentialResponse;
                this.RenderingEngineMsgsProcessor.HandleElevateToAdminModeViewerResponseContinueErrorMsg += RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerResponseContinueErrorMsg;
                this.RenderingEngineMsgsProcessor.HandleServiceConfirmFailureErrorMsg += RenderingEngineMsgsProcessor_HandleServiceConfirmFailureErrorMsg;
                this.RenderingEngineMsgsProcessor.ServiceConfirmFailure += RenderingEngineMsgsProcessor_ServiceConfirmFailure;
                this.RenderingEngineMsgsProcessor.ServiceAgentInstallationSuccess += RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess;
                this.RenderingEngineMsgsProcessor.ServiceAgentInstallationFailure += RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure;
                this.RenderingEngineMsgsProcessor.ImageAccessDenied += RenderingEngineMsgsProcessor_ImageAccessDenied;
                this.RenderingEngineMsgsProcessor.BringAllWindowToForeground += RenderingEngineMsgsProcessor_BringAllWindowToForeground;
                this.RenderingEngineMsgsProcessor.UpdateDeviceDetails += RenderingEngineMsgsProcessor_UpdateDeviceDetails;
                this.RenderingEngineMsgsProcessor.NotifyUnattendedAlreadyConfigured += RenderingEngineMsgsProcessor_NotifyUnattendedAlreadyConfigured;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                ViewerPermissions = new ViewerPermissions(this.RenderingEngineMsgsProcessor);
                // Created only after all handlers are attached, so whatever the listener passes on
                // for this session ID already has its handler in place. It forwards each message
                // to HandleParsedMessageFromRenderingEngine.
                RenderingEngineListener = new RenderingEngineListener(this.SessionDetails.SessionID, HandleParsedMessageFromRenderingEngine);
                LicenseManager = new Models.LicenseDetails.LicenseManager(this.SessionDetails, this.RenderingEngineMsgsProcessor);
                // Turns control permission off whenever the license reports view-only access, and
                // back on otherwise.
                LicenseManager.UpdateIsViewOnlyAccess += LicenseManager_UpdateIsViewOnlyAccess;

                HasRenderingEngineCrashedBefore = false;
                RenderingEngineCrashCount = 0;

                // The helper owns the menu commands shared by the view models built in
                // LaunchRenderingEngine. Its EndSession command is cast to EndSessionCommand so
                // that its NavigateToSessionSummary event can run the end-session path, which
                // detaches itself on first use.
                MenuItemsCommandsHelper = new Helpers.MenuItemsCommandsHelper(this.SessionDetails
                    , this.ChauffeurToRenderingEngine
                    , this.RenderingEngineMsgsProcessor
                    , this.ViewerUIStates
                    , this.ViewerPermissions
                    , this.LicenseManager
                    , this.HttpClientService
                    , AgentDetails
                    , SessionRecordingDetails
                );

                (MenuItemsCommandsHelper.EndSession as Commands.EndSessionCommand).NavigateToSessionSummary += EndSessionCommand_NavigateToSessionSummary;

                // The tooltip starts as the plain device-details text. The recording methods
                // append the recording state to it, and StopSessionRecordingTimer restores it.
                RemoteSystemDetailsTooltip = Application.Current.Resources["DeviceDetails"].ToString();
                
                // A one-second interval, so each counted tick adds exactly one second to
                // SessionRecordingTimeSpan.
                SessionRecordingTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                SessionRecordingTimeSpan = TimeSpan.Zero;
                SessionRecordingTimer.Tick += SessionRecordingTimer_Tick;
                // Recording state changes reported by SessionRecordingDetails drive the start,
                // pause and resume of this timer.
                SessionRecordingDetails.UpdatedSessionProperties += SessionRecordingDetails_UpdatedSessionProperties;
            }
            catch (Exception e)
            {
                // The constructor only logs here and does not call the crash handler, so a failure
                // part way through leaves later members unset.
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Waits one second, then activates every window except the main one, so secondary windows
        /// come to the front after the delay.
        /// </summary>
        public async void RenderingEngineMsgsProcessor_BringAllWindowToForeground()
        {
            try
            {
                await Task.Delay(1000);
                foreach (Window window in Application.Current.Windows)
                {
                    if (window != Application.Current.MainWindow)
                    {
                        window.Activate();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Call once, after the constructor. It spawns the engine and creates the navigation
        /// services that every navigating handler uses. The handle event is attached before
        /// SpawnProcess, so a handle reported while spawning is still caught.
        /// </summary>
        public void LaunchRenderingEngine()
        {
            try
            {
                RenderingEngineProcessHelper = new Helpers.RenderingEngineProcessHelper(this.SessionDetails);
                RenderingEngineProcessHelper.RenderingEngineHandleUpdatedEvent += RenderingEngineProcessHelper_RenderingEngineHandleUpdatedEvent;
                RenderingEngineProcessHelper.SpawnProcess();

                // Each factory lambda captures this, so MenuItemsCommandsHelper and its commands
                // are read when the factory runs, not when the service is created.
                InvalidSessionKeyViewNavigationService = new NavigationService<InvalidSessionKeyViewModel>(NavigationStore, () => { return new InvalidSessionKeyViewModel(); });
                CustomerJoinDurationTimerExceededViewNavigationService = new NavigationService<CustomerJoinDurationTimerExceededViewModel>(NavigationStore, () => { return new CustomerJoinDurationTimerExceededViewModel(); });
                ElevateToAdminModeStatusViewNavigationService = new NavigationService<ElevateToAdminModeStatusViewModel>(NavigationStore, () => { return new ElevateToAdminModeStatusViewModel(RenderingEngineMsgsProcessor); });
                ServerNotReachableViewNavigationService = new NavigationService<ServerNotReachableViewModel>(NavigationStore, () => { return new ServerNotReachableViewModel(); });
                TemporarilyLostConnectionViewNavigationService = new NavigationService<TemporarilyLostConnectionViewModel>(NavigationStore, () => { return new TemporarilyLostConnectionViewModel(MenuItemsCommandsHelper.EndSession); });
                CustomerRebootingViewNavigationService = new NavigationService<CustomerRebootingViewModel>(NavigationStore, () => { return new CustomerRebootingViewModel(RenderingEngineMsgsProcessor, MenuItemsCommandsHelper.UserConfirmedYes, MenuItemsCommandsHelper.EndSession); });
                ScreenSharingBlockedDueToAdminLevelActionViewNavigationService = new NavigationService<ScreenSharingBlockedDueToAdminLevelActionViewModel>(NavigationStore, () => { return new ScreenSharingBlockedDueToAdminLevelActionViewModel(RenderingEngineMsgsProcessor, MenuItemsCommandsHelper.EndSession); });
                IdleSessionTimeoutViewNavigationService = new NavigationService<IdleSessionTimeoutViewModel>(NavigationStore, () => { return new IdleSessionTimeoutViewModel(MenuItemsCommandsHelper.EndSession); });
                CustomerLeftViewNavigationService = new NavigationService<CustomerLeftViewModel>(NavigationStore, () => { return new CustomerLeftViewModel(MenuItemsCommandsHelper.EndSession); });
                SessionSummaryViewNavigationService = new NavigationService<SessionSummaryViewModel>(NavigationStore, () => { return new SessionSummaryViewModel(MenuItemsCommandsHelper.SessionNotes, MenuItemsCommandsHelper.LeaveFeedback); });
                ResizingFillViewNavigationService = new NavigationService<ResizingFillViewModel>(NavigationStore, () => { return new ResizingFillViewModel(); });
                ResizingFillViewNavigationService = new NavigationService<ResizingFillViewModel>(NavigationStore, () => { return new ResizingFillViewModel(); });
                ScreenSharingPausedViewNavigationService = new NavigationService<ScreenSharingPausedViewModel>(NavigationStore, () => { return new ScreenSharingPausedViewModel(MenuItemsCommandsHelper.Chat); });
                // The streamer view model also receives this view model, alongside the shared
                // permissions, states, commands and license objects.
                StreamerViewNavigationService = new NavigationService<StreamerViewModel>(NavigationStore, () => { return new StreamerViewModel(this.RenderingEngineMsgsProcessor, this.SessionDetails, this.ViewerPermissions, this.ViewerUIStates, MenuItemsCommandsHelper, this.ChauffeurToRenderingEngine, LicenseManager, this); });
                ConfirmationDeniedViewNavigationService = new NavigationService<ConfirmationDeniedViewModel>(NavigationStore, () => { return new ConfirmationDeniedViewModel(); });
                WaitingForConfirmationViewNavigationService = new NavigationService<WaitingForConfirmationViewModel>(NavigationStore, () => { return new WaitingForConfirmationViewModel(); });
                CustomerInviteViewNavigationService = new NavigationService<CustomerInviteViewModel>(NavigationStore, () => { return new CustomerInviteViewModel(this.SessionDetails, MenuItemsCommandsHelper.InviteCustomerViaEmail, MenuItemsCommandsHelper.CopyTextToClipboard); });
            }
            catch(Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Marks the device-details command's data as updated, through a cast to the concrete
        /// command type.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateDeviceDetails(object sender, string e)
        {
            try
            {
                (MenuItemsCommandsHelper.GetDeviceDetails as Commands.GetDeviceDetailsCommand).IsDetailsUpdated = true;
            }
            catch (Exception e_)
            {
                Logger.Fatal(message: "Fatal Error: " + e_.StackTrace + "\nErrorMessage: " + e_.Message);
            }
        }

        /// <summary>
        /// Raises the CurrentViewModel change from a thread-pool task. An exception there goes to
        /// the crash handler with the RelaunchNewUI argument.
        /// </summary>
        private async void NavigationStore_CurrentViewModelChanged()
        {
            await Task.Run(() =>
            {
                try
                {
                    OnPropertyChanged(nameof(CurrentViewModel));
                }
                catch (Exception e)
                {
                    CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                }
            });
        }

        /// <summary>
        /// Detaches itself first, so a repeated close event does nothing. Zeroing the handle lets a
        /// later window close skip the end-session prompt. The listener is destroyed before the
        /// views unload the engine and the remaining events are dropped.
        /// </summary>
        private void RenderingEngineMsgsProcessor_CloseViewerEventFromRenderingEngine()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.CloseViewerEventFromRenderingEngine -= RenderingEngineMsgsProcessor_CloseViewerEventFromRenderingEngine;
                RenderingEngineHandle = IntPtr.Zero;
                StopSessionDurationTimer?.Invoke();
                RenderingEngineListener.DestroyListener();
                UnloadRenderingEngineFromStreamerView?.Invoke();
                UnsubscribeAllIrrelevantEvents();
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private async void RenderingEngineMsgsProcessor_ShowCustomerInvitePage()
        {
            try
            {
                // After an engine crash, or in an unattended session, the invite page is not
                // shown.
                if (HasRenderingEngineCrashedBefore || SessionDetails.IsSessionURS)
                    return;

                await CustomerInviteViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Shows the waiting-for-confirmation page once the agent reaches the gateway. It does
        /// nothing after a crash, in unattended sessions, or while the denial page or the elevation
        /// status page is on screen; those pages stay put.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentConnectedToGateway()
        {
            try
            {
                if (HasRenderingEngineCrashedBefore || SessionDetails.IsSessionURS)
                    return;

                if (CurrentViewModel.GetType() == typeof(ConfirmationDeniedViewModel))
                    return;

                if (CurrentViewModel.GetType() == typeof(ElevateToAdminModeStatusViewModel))
                    return;

                // The customer has joined, so the join timer is stopped before the view changes.
                StopCustomerJoinDurationTimer?.Invoke();
                await WaitingForConfirmationViewNavigationService.Navigate();
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// After showing the denial page the viewer asks the engine to end the session. The denial
        /// page then keeps AgentConnectedToGateway and AgentLeft from replacing it.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentDeclinedScreenSharing()
        {
            try
            {
                await ConfirmationDeniedViewNavigationService.Navigate();

                string EndSessionCmd = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.EndSession);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(EndSessionCmd);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Shows the paused page, which is given the chat command.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentPausedScreenSharing()
        {
            try
            {
                await ScreenSharingPausedViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Handles the first start of sharing and each resume. It allows the session summary, ends
        /// any elevation, looks up the agent location once, stops the join timer and starts the
        /// session clock unless the engine crashed before. It returns early when the streamer view
        /// is already current. Only a real navigation also sends resize-ended, refreshes on-demand
        /// recording properties after a technician-side drop and re-evaluates recording.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentStartedOrResumedScreenSharing()
        {
            try
            {
                CanMoveToSessionSummary = true;

                // Sharing resumed means elevation has finished or been dropped, so the flag is
                // cleared and the engine is told.
                isElevateToAdminModeInProgress = false;
                string SendElevateToAdminModeNotInProgressMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(SendElevateToAdminModeNotInProgressMsg);
                

                if (string.IsNullOrEmpty(AgentDetails.AgentLocation))
                {
                    // The location request blocks on its result, so it runs on its own thread
                    // instead of the UI thread. It is started only while AgentLocation is still
                    // empty.
                    Thread GetAgentLocationThread = new Thread(GetAgentLocationRoutine);
                    GetAgentLocationThread.Start();
                }
                StopCustomerJoinDurationTimer?.Invoke();
                if (!HasRenderingEngineCrashedBefore)
                {
                    // A UI relaunched after a crash resumes the clock from the stored start time
                    // and hands that time to the crash handler again. A fresh UI starts from now.
                    if (SessionDetails.IsViewerUIInvokedAfterCrash)
                    {
                        StartSessionDurationTimer?.Invoke(this, SessionDetails.SharingStartedTime);
                        CrashHandler.Instance.SharingStartedTime = SessionDetails.SharingStartedTime;
                    }
                    else
                    {
                        DateTime SharingStartedTime = DateTime.Now;
                        StartSessionDurationTimer?.Invoke(this, SharingStartedTime);
                    }
                }

                // Already streaming, so the remaining steps, including the recording
                // re-evaluation, are skipped.
                if (CurrentViewModel.GetType() == typeof(StreamerViewModel))
                {
                    return;
                }

                await StreamerViewNavigationService.Navigate();
                // Resize-ended follows each navigation to the streamer view in this class, the
                // same pairing used after window resizing.
                string NotifyWindowResizingFinished = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(NotifyWindowResizingFinished);

                if(WasTechnicianConnectionDown)
                {
                    WasTechnicianConnectionDown = false;

                    // Only on-demand recording reloads its properties from the server after the
                    // technician's connection comes back.
                    if (SessionRecordingDetails.RecordingType == RecordingType.OnDemand)
                        SessionRecordingDetails.ParseAndUpdateSessionProperties(GetSessionPropsFromServer().Result);
                }

                // Called directly so the recording timer and notice match the current properties
                // even when no update event fired.
                SessionRecordingDetails_UpdatedSessionProperties();
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Leaves full screen first. If the lost-connection page is already current only its reason
        /// changes; during elevation nothing is shown; otherwise the page is opened and its reason
        /// filled in.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentConnectionDown()
        {
            try
            {
                if (ViewerUIStates.FullScreenModeActive)
                {
                    MenuItemsCommandsHelper.FullScreen.Execute(Commands.FullScreenCommands.ExitFullScreenMode);
                }

                if (CurrentViewModel.GetType() == typeof(TemporarilyLostConnectionViewModel))
                {
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).UpdateReason(LostConnectionReason.ConnectionLostOnAgentSide);
                }
                else if(isElevateToAdminModeInProgress)
                {
                    // Do nothing
                }
                else
                {
                    // The cast after Navigate relies on the store holding the new lost-connection
                    // view model once the await returns.
                    await TemporarilyLostConnectionViewNavigationService.Navigate();
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).PopulateReason(LostConnectionReason.ConnectionLostOnAgentSide);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Records the replacement engine handle, marks the crash and bumps the count on a
        /// thread-pool task.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_RenderingEngineCrashEvent(object sender, IntPtr NewRenderingEngineHandle)
        {
            await Task.Run(() =>
            {
                try
                {
                    RenderingEngineHandle = NewRenderingEngineHandle;
                    HasRenderingEngineCrashedBefore = true;
                    RenderingEngineCrashCount++;
                }
                catch (Exception e)
                {
                    CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                }
            });
        }

        /// <summary>
        /// The outputs are set before the try block, so an exception leaves an empty message and no
        /// command. For example, UpgradePlan yields the text "Upgrade Now" with the UpgradePlan
        /// command, while NetworkSettings yields no link.
        /// </summary>
        private void GenerateHyperlinkMessageAndCommand(Commands.HyperlinkID HyperlinkID, out string HyperlinkMessage, out Commands.CommandBase HyperlinkCommand)
        {
            HyperlinkMessage = string.Empty;
            HyperlinkCommand = null;
            try
            {
                switch (HyperlinkID)
                {
                    case Commands.HyperlinkID.DefaultHyperlinkCommand:
                    case Commands.HyperlinkID.NetworkSettings:
                        HyperlinkMessage = string.Empty;
                        HyperlinkCommand = null;
                        break;

                    case Commands.HyperlinkID.ElevateToAdminMode:
                        HyperlinkMessage = "Elevate to admin mode";
                        HyperlinkCommand = MenuItemsCommandsHelper.ElevateToAdminMode;
                        break;

                    case Commands.HyperlinkID.AutoImageQuality:
                        HyperlinkMessage = "Set automatic color quality";
                        HyperlinkCommand = MenuItemsCommandsHelper.ImageQualityAuto;
                        break;

                    case Commands.HyperlinkID.UpgradePlan:
                        HyperlinkMessage = "Upgrade Now";
                        HyperlinkCommand = MenuItemsCommandsHelper.UpgradePlan;
                        break;

                    // Any other ID is logged and the notice is shown without a link.
                    default:
                        Logger.Fatal(message: "Unhandled hyperlink ");
                        HyperlinkMessage = string.Empty;
                        HyperlinkCommand = null;
                        break;
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Expects a JSON object with eNotificationSeverity, Message and eHyperlinkID. A missing
        /// key makes the indexer return null, so the conversion call throws and the crash handler
        /// runs. The default hyperlink ID skips the lookup and keeps an empty link.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_NotifyUser(object sender, JObject ParsedMessage)
        {
            try
            {
                // Delay(0) is already complete, so the await does not yield and the rest runs
                // synchronously on the caller's thread.
                await Task.Delay(0);
                Commands.NotificationSeverity NotificationSeverity = ParsedMessage["eNotificationSeverity"].ToObject<Commands.NotificationSeverity>();
                string NotificationMessage = ParsedMessage["Message"].ToObject<string>();
                string HyperlinkMessage = string.Empty;
                Commands.CommandBase HyperlinkCommand = null;
                Commands.HyperlinkID HyperlinkID = ParsedMessage["eHyperlinkID"].ToObject<Commands.HyperlinkID>();
                if (HyperlinkID != Commands.HyperlinkID.DefaultHyperlinkCommand)
                {
                    GenerateHyperlinkMessageAndCommand(HyperlinkID, out HyperlinkMessage, out HyperlinkCommand);
                }
                NotificationService.ShowNewNotification(NotificationSeverity, NotificationMessage, HyperlinkMessage, HyperlinkCommand);
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Works like the engine-driven handler but takes typed arguments, so other code can raise
        /// notices. When no hyperlink ID is given the notice has no link.
        /// </summary>
        public async Task NotifyUser(Commands.NotificationSeverity NotificationSeverity, string NotificationMessage, Commands.HyperlinkID HyperlinkID = Commands.HyperlinkID.DefaultHyperlinkCommand)
        {
            try
            {
                await Task.Delay(0);
                string HyperlinkMessage = string.Empty;
                Commands.CommandBase HyperlinkCommand = null;
                if (HyperlinkID != Commands.HyperlinkID.DefaultHyperlinkCommand)
                {
                    GenerateHyperlinkMessageAndCommand(HyperlinkID, out HyperlinkMessage, out HyperlinkCommand);
                }
                NotificationService.ShowNewNotification(NotificationSeverity, NotificationMessage, HyperlinkMessage, HyperlinkCommand);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Kept for the close check in HandleCloseViewerUI.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent(object sender, IntPtr ToolbarProxyHandle)
        {
            try
            {
                await Task.Delay(0);
                this.ToolbarProxyHandle = ToolbarProxyHandle;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// The stored canvas handle lets keyboard input count as focused when the canvas is the
        /// foreground window.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_VideoCanvasHandleUpdatedEvent(object sender, IntPtr VideoCanvasHandle)
        {
            try
            {
                if (CurrentViewModel.GetType() == typeof(ElevateToAdminModeStatusViewModel))
                {
                    /// isElevateToAdminModeInProgress is set to true after after 
                    /// HideRenderingEngine command is sent to the rendering engine. 
                    /// After this the video canvas window is set to invisible. 
                    /// Once the video canvas window is set to invisible, the
                    /// VideoCanvasHandleUpdatedEvent handler is invoked.
                    /// So, the following code is a work around for a specific
                    /// scenario wherein
                    /// a) The long running process dialog(ElevateToAdminModeStatusView) is visible, and
                    /// b) VideoCanvasHandleUpdatedEvent is triggered
                    /// which can potentially send the viewer UI to the new UI error screen 
                    /// due to custom cleanup being done by the torvalix_video_canvas class.
                    string HideRenderingEngineMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.HideRenderingEngine);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(HideRenderingEngineMsg);
                }

                // The handle is stored whether or not the hide message was sent.
                await Task.Delay(0);
                this.VideoCanvasHandle = VideoCanvasHandle;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Keeps a single restriction dialog. An open one is brought forward; otherwise a new one,
        /// owned by the main window, is shown with the request-control command.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ShowControlRestrictionDialog()
        {
            try
            {
                await Task.Delay(0);
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                }
                else
                {
                    ControlRestriction ControlRestrictionDialog = new ControlRestriction(MenuItemsCommandsHelper.RequestControl)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    ControlRestrictionDialog.Show();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// The engine's reply is a JSON object whose responseMessage starts with either the success
        /// marker or the failure marker. A reply with neither marker does nothing, and one without
        /// responseMessage is logged.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerCredentialResponse(object sender, string ElevateToAdminModeViewerCredentialResponse)
        {
            try
            {
                JObject ElevateToAdminModeViewerCredentialResponseJson = JObject.Parse(ElevateToAdminModeViewerCredentialResponse);
                if (ElevateToAdminModeViewerCredentialResponseJson.ContainsKey("responseMessage"))
                {
                    string ResponseMessage = ElevateToAdminModeViewerCredentialResponseJson["responseMessage"].ToObject<string>();
                    // On success the engine is hidden first and the status view is shown next.
                    // Only then is the flag set and the engine told that elevation is in progress.
                    if (ResponseMessage.StartsWith(ProtocolDefinitions.CMD_SERVICE_MODE_VALIDATION_SUCCESS))
                    {
                        string SendHideRenderingEngineMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.HideRenderingEngine);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(SendHideRenderingEngineMsg);

                        await ElevateToAdminModeStatusViewNavigationService.Navigate();
                        isElevateToAdminModeInProgress = true;

                        string SendElevateToAdminModeInProgressMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeInProgress);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(SendElevateToAdminModeInProgressMsg);

                        // The dialog's events are detached before the windows are closed. If
                        // closing the dialog raises CloseDialog, the handler that navigates back
                        // to the streamer view therefore does not run.
                        if (EnterAdminCredentials != null)
                        {
                            EnterAdminCredentials.CloseDialog -= EnterAdminCredentials_CloseDialog;
                            EnterAdminCredentials.EnterAdminCredentialsContent.HideStreamerView -= EnterAdminCredentialsContent_HideStreamerView;
                            EnterAdminCredentials.EnterAdminCredentialsContent.ShowStreamerView -= EnterAdminCredentialsContent_ShowStreamerView;
                        }

                        // Its await of Delay(0) does not yield, so every other window is closed
                        // before the result event below is raised.
                        CloseAllIrrelevantDialogs();

                        NotifyEnterAdminCredentialsResult?.Invoke(this, true);
                        return;
                    }
                    else if (ResponseMessage.StartsWith(ProtocolDefinitions.CMD_SERVICE_MODE_VALIDATION_FAILURE))
                    {
                        NotifyEnterAdminCredentialsResult?.Invoke(this, false);

                        if (EnterAdminCredentials != null)
                        {
                            // Shows the text after the marker and one separator character. A reply
                            // made of the marker, a separator and "Access denied" shows just
                            // "Access denied".
                            EnterAdminCredentials.UpdateElevationFailureErrorMessage(ResponseMessage.Substring(ProtocolDefinitions.CMD_SERVICE_MODE_VALIDATION_FAILURE.Length + 1));
                        }
                    }
                }
                else
                    Logger.Error(message: "There is no responseMessage in representation of ElevateToAdminModeViewerCredentialResponse");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Only error code 1223 is handled. The failure is reported, the credentials dialog is
        /// reopened or brought forward, a guide text replaces its error message, and the engine is
        /// told elevation is no longer in progress. Other codes, and replies without error_code,
        /// are ignored.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerResponseContinueErrorMsg(object sender, string ElevateToAdminModeViewerResponseContinueErrorMsg)
        {
            try
            {
                await Task.Delay(0);
                JObject ElevateToAdminModeViewerResponseContinueErrorMsgJson = JObject.Parse(ElevateToAdminModeViewerResponseContinueErrorMsg);
                if(ElevateToAdminModeViewerResponseContinueErrorMsgJson.ContainsKey("error_code"))
                {
                    int ErrorCode = ElevateToAdminModeViewerResponseContinueErrorMsgJson["error_code"].ToObject<int>();
                    if (ErrorCode == 1223)
                    {
                        NotifyEnterAdminCredentialsResult?.Invoke(this, false);
                        // Reuses the open-dialog handler, which also returns to the streamer view
                        // when another view is current.
                        RenderingEngineMsgsProcessor_OpenEnterAdminCredentialsDialog();
                        
                        EnterAdminCredentials?.UpdateElevationFailureErrorMessage(Application.Current.Resources["UserDeclinedElevateToAdminModeGuide"].ToString());

                        string SendElevateToAdminModeNotInProgressMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(SendElevateToAdminModeNotInProgressMsg);
                    }
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Keeps a single error box and updates the text of an open one. Either way, the engine is
        /// then told elevation is not in progress.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_HandleServiceConfirmFailureErrorMsg(object sender, string ServiceConfirmFailureErrorMsg)
        {
            try
            {
                await Task.Delay(0);
                if (Application.Current.Windows.OfType<ElevateToAdminModeErrorBox>().Any())
                {
                    ElevateToAdminModeErrorBox elevateToAdminModeErrorBox = Application.Current.Windows.OfType<ElevateToAdminModeErrorBox>().First();
                    elevateToAdminModeErrorBox.Activate();
                    elevateToAdminModeErrorBox.UpdateErrorMsg(ServiceConfirmFailureErrorMsg);
                }
                else
                {
                    ElevateToAdminModeErrorBox elevateToAdminModeErrorBox = new ElevateToAdminModeErrorBox(ServiceConfirmFailureErrorMsg)
                    {
                        Owner = System.Windows.Application.Current.MainWindow
                    };
                    elevateToAdminModeErrorBox.Show();
                }

                string SendElevateToAdminModeNotInProgressMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(SendElevateToAdminModeNotInProgressMsg);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Waits half a second, clears the flag and returns to the streamer view. It then sends
        /// resize-ended followed by elevation-not-in-progress.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ServiceConfirmFailure()
        {
            try
            {
                await Task.Delay(500);
                isElevateToAdminModeInProgress = false;
                await StreamerViewNavigationService?.Navigate();

                string ViewerSizeChangeEnded = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeEnded);
                string ElevateToAdminModeNotInProgress = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ElevateToAdminModeNotInProgress);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Clears the elevation flag and sends the same two messages as the confirmation-failure
        /// case, without navigating.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess()
        {
            try
            {
                isElevateToAdminModeInProgress = false;
                string ViewerSizeChangeEnded = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeEnded);
                string ElevateToAdminModeNotInProgress = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ElevateToAdminModeNotInProgress);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Identical to the success handler. The outcome changes nothing here beyond ending
        /// elevation.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure()
        {
            try
            {
                isElevateToAdminModeInProgress = false;
                string ViewerSizeChangeEnded = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeEnded);
                string ElevateToAdminModeNotInProgress = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ElevateToAdminModeNotInProgress);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ElevateToAdminModeNotInProgress);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Ignored while the elevation status view is on screen. Otherwise the blocked page is
        /// shown with the end-session command.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_ImageAccessDenied()
        {
            try
            {
                if (CurrentViewModel.GetType() == typeof(ElevateToAdminModeStatusViewModel))
                {
                    return;
                }
                await ScreenSharingBlockedDueToAdminLevelActionViewNavigationService?.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Drops every processor subscription except the close-viewer one, which its own handler
        /// already removed. It then stops and detaches the recording timer and the properties
        /// event. It removes itself last, so a repeated request does nothing.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                await Task.Delay(0);
                this.RenderingEngineMsgsProcessor.ShowCustomerInvitePage -= RenderingEngineMsgsProcessor_ShowCustomerInvitePage;
                this.RenderingEngineMsgsProcessor.AgentConnectedToGateway -= RenderingEngineMsgsProcessor_AgentConnectedToGateway;
                this.RenderingEngineMsgsProcessor.AgentConnectionDown -= RenderingEngineMsgsProcessor_AgentConnectionDown;
                this.RenderingEngineMsgsProcessor.AgentDeclinedScreenSharing -= RenderingEngineMsgsProcessor_AgentDeclinedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentPausedScreenSharing -= RenderingEngineMsgsProcessor_AgentPausedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentStartedOrResumedScreenSharing -= RenderingEngineMsgsProcessor_AgentStartedOrResumedScreenSharing;
                this.RenderingEngineMsgsProcessor.AgentLeft -= RenderingEngineMsgsProcessor_AgentLeft;
                this.RenderingEngineMsgsProcessor.AgentLoggingOff -= RenderingEngineMsgsProcessor_AgentLoggingOff;
                this.RenderingEngineMsgsProcessor.TechnicianConnectionDown -= RenderingEngineMsgsProcessor_TechnicianConnectionDown;
                this.RenderingEngineMsgsProcessor.ServerNotReachable -= RenderingEngineMsgsProcessor_ServerNotReachable;
                this.RenderingEngineMsgsProcessor.RebootInitiated -= RenderingEngineMsgsProcessor_RebootInitiated;
                this.RenderingEngineMsgsProcessor.RebootReconnected -= RenderingEngineMsgsProcessor_RebootReconnected;
                this.RenderingEngineMsgsProcessor.NeedIdleSessionConfirmation -= RenderingEngineMsgsProcessor_NeedIdleSessionConfirmation;
                this.RenderingEngineMsgsProcessor.SessionNotIdle -= RenderingEngineMsgsProcessor_SessionNotIdle;
                this.RenderingEngineMsgsProcessor.SessionTimedOut -= RenderingEngineMsgsProcessor_SessionTimedOut;
                this.RenderingEngineMsgsProcessor.InvalidSessionKey -= RenderingEngineMsgsProcessor_InvalidSessionKey;
                this.RenderingEngineMsgsProcessor.ATTStopFromGateway -= RenderingEngineMsgsProcessor_ATTStopFromGateway;
                this.RenderingEngineMsgsProcessor.OpenEnterAdminCredentialsDialog -= RenderingEngineMsgsProcessor_OpenEnterAdminCredentialsDialog;
                this.RenderingEngineMsgsProcessor.RenderingEngineCrashEvent -= RenderingEngineMsgsProcessor_RenderingEngineCrashEvent;
                this.RenderingEngineMsgsProcessor.NotifyUser -= RenderingEngineMsgsProcessor_NotifyUser;
                this.RenderingEngineMsgsProcessor.ToolbarProxyHandleUpdatedEvent -= RenderingEngineMsgsProcessor_ToolbarProxyHandleUpdatedEvent;
                this.RenderingEngineMsgsProcessor.VideoCanvasHandleUpdatedEvent -= RenderingEngineMsgsProcessor_VideoCanvasHandleUpdatedEvent;
                this.RenderingEngineMsgsProcessor.ShowControlRestrictionDialog -= RenderingEngineMsgsProcessor_ShowControlRestrictionDialog;
                this.RenderingEngineMsgsProcessor.HandleElevateToAdminModeViewerCredentialResponse -= RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerCredentialResponse;
                this.RenderingEngineMsgsProcessor.HandleElevateToAdminModeViewerResponseContinueErrorMsg -= RenderingEngineMsgsProcessor_HandleElevateToAdminModeViewerResponseContinueErrorMsg;
                this.RenderingEngineMsgsProcessor.HandleServiceConfirmFailureErrorMsg -= RenderingEngineMsgsProcessor_HandleServiceConfirmFailureErrorMsg;
                this.RenderingEngineMsgsProcessor.ImageAccessDenied -= RenderingEngineMsgsProcessor_ImageAccessDenied;
                this.RenderingEngineMsgsProcessor.BringAllWindowToForeground -= RenderingEngineMsgsProcessor_BringAllWindowToForeground;
                this.RenderingEngineMsgsProcessor.UpdateDeviceDetails -= RenderingEngineMsgsProcessor_UpdateDeviceDetails;
                this.RenderingEngineMsgsProcessor.NotifyUnattendedAlreadyConfigured -= RenderingEngineMsgsProcessor_NotifyUnattendedAlreadyConfigured;
                this.RenderingEngineMsgsProcessor.ServiceConfirmFailure -= RenderingEngineMsgsProcessor_ServiceConfirmFailure;
                this.RenderingEngineMsgsProcessor.ServiceAgentInstallationSuccess -= RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess;
                this.RenderingEngineMsgsProcessor.ServiceAgentInstallationFailure -= RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure;

                // Stopping first resets the recording flag and the tooltip before the tick handler
                // is detached.
                StopSessionRecordingTimer();
                SessionRecordingTimer.Tick -= SessionRecordingTimer_Tick;
                SessionRecordingDetails.UpdatedSessionProperties -= SessionRecordingDetails_UpdatedSessionProperties;

                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

            }
            catch(Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// The process helper reports the engine window here; crash events later replace it.
        /// </summary>
        private void RenderingEngineProcessHelper_RenderingEngineHandleUpdatedEvent(object sender, IntPtr RenderingEngineHandle)
        {
            try
            {
                this.RenderingEngineHandle = RenderingEngineHandle;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Ignored on the denial page, which already asked the engine to end the session. Otherwise
        /// both timers stop before the customer-left page is shown.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentLeft()
        {
            try
            {
                if (CurrentViewModel.GetType() == typeof(ConfirmationDeniedViewModel))
                    return;

                StopSessionDurationTimer?.Invoke();
                StopSessionRecordingTimer();
                await CustomerLeftViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// During a customer reboot the logoff is expected and ignored. On the lost-connection page
        /// only the reason changes; elsewhere the page opens with the logged-off reason.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_AgentLoggingOff()
        {
            try
            {
                if (CurrentViewModel.GetType() == typeof(CustomerRebootingViewModel))
                {
                    // Ignore the agent logging off message
                    return;
                }
                else if (CurrentViewModel.GetType() == typeof(TemporarilyLostConnectionViewModel))
                {
                    /// If the technician has initiated a reboot, the agent for the remote system gets killed.
                    /// The TemporarilyLostConnectionView/TemporarilyLostConnectionContent no longer handles
                    /// the scenario of an agent logging off message, because of no possibility of the userID
                    /// going empty - which used to be the case when reboots were not initiated by the CS-E.
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).UpdateReason(LostConnectionReason.AgentLoggedOff);
                }
                else
                {
                    await TemporarilyLostConnectionViewNavigationService.Navigate();
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).PopulateReason(LostConnectionReason.AgentLoggedOff);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// The flag is set on every drop, so the next start of sharing reloads on-demand recording
        /// properties. Unlike the agent-side drop, this handler does not leave full screen and does
        /// not skip the page during elevation.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_TechnicianConnectionDown()
        {
            try
            {
                WasTechnicianConnectionDown = true;
                if (CurrentViewModel.GetType() == typeof(TemporarilyLostConnectionViewModel))
                {
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).UpdateReason(LostConnectionReason.ConnectionLostOnTechnicianSide);
                }
                else
                {
                    await TemporarilyLostConnectionViewNavigationService.Navigate();
                    (CurrentViewModel as TemporarilyLostConnectionViewModel).PopulateReason(LostConnectionReason.ConnectionLostOnTechnicianSide);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private async void RenderingEngineMsgsProcessor_ServerNotReachable()
        {
            try
            {
                await ServerNotReachableViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Shows the rebooting page, which carries the confirm and end-session commands.
        /// AgentLoggingOff is ignored while that page is current.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_RebootInitiated()
        {
            try
            {
                await CustomerRebootingViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Waits half a second after the reboot reconnects, then shows the streamer view and sends
        /// resize-ended.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_RebootReconnected()
        {
            try
            {
                await Task.Delay(500);
                await StreamerViewNavigationService.Navigate();
                string ViewerSizeChangeEnded = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeEnded);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Keeps a single idle confirmation. An open one is brought forward; otherwise a new one,
        /// owned by the main window, is shown with the keep-session command.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_NeedIdleSessionConfirmation()
        {
            try
            {
                await Task.Delay(0);
                if (Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().Any())
                {
                    Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().First().Activate();
                }
                else
                {
                    IdleSessionTimeoutConfirmation IdleSessionTimeoutConfirmationDialog = new IdleSessionTimeoutConfirmation(MenuItemsCommandsHelper.KeepSessionIdleSessionTimeout)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    IdleSessionTimeoutConfirmationDialog.Show();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// The session is active again, so the first open idle confirmation is removed through
        /// KillDialog.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_SessionNotIdle()
        {
            try
            {
                await Task.Delay(0);
                if (Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().Any())
                {
                    Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().First().KillDialog();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Removes any idle confirmation, stops the session clock and shows the timeout page with
        /// the end-session command.
        /// </summary>
        private async void RenderingEngineMsgsProcessor_SessionTimedOut()
        {
            try
            {
                if (Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().Any())
                {
                    Application.Current.Windows.OfType<IdleSessionTimeoutConfirmation>().First().KillDialog();
                }
                StopSessionDurationTimer?.Invoke();
                await IdleSessionTimeoutViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private async void RenderingEngineMsgsProcessor_InvalidSessionKey()
        {
            try
            {
                await InvalidSessionKeyViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
        /// <summary>
        /// Runs the same end-session path as the EndSession command, called directly rather than
        /// through the command's event. That path also detaches itself from the command.
        /// </summary>
        private void RenderingEngineMsgsProcessor_ATTStopFromGateway()
        {
            try
            {
                EndSessionCommand_NavigateToSessionSummary();
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the credentials dialog only once an auto-logon public key is known. Without a key
        /// it asks the engine for one and runs the prompt-at-customer-end command instead. In both
        /// cases a non-streamer view is replaced by the streamer view, followed by resize-ended.
        /// </summary>
        private void RenderingEngineMsgsProcessor_OpenEnterAdminCredentialsDialog()
        {
            try
            {
                if(SessionDetails.AutoLogonPublicKey != null)
                {
                    // An existing credentials dialog is reused. The field always refers to the
                    // dialog whose events are subscribed below, once, when it is made.
                    if (Application.Current.Windows.OfType<EnterAdminCredentials>().Any())
                    {
                        EnterAdminCredentials = Application.Current.Windows.OfType<EnterAdminCredentials>().First();
                        EnterAdminCredentials.Activate();
                    }
                    else
                    {
                        // The first argument tells the dialog whether the license allows the
                        // credential manager feature. The three commands are the ones run by the
                        // dialog's choices.
                        EnterAdminCredentials = new EnterAdminCredentials(LicenseManager.CanIShowThisFeature(Models.LicenseDetails.FeaturesList.CredentialManager), MenuItemsCommandsHelper.ChooseFromCredentialManager, MenuItemsCommandsHelper.ApplyCredentials, MenuItemsCommandsHelper.PromptAtCustomerEnd)
                        {
                            Owner = Application.Current.MainWindow
                        };
                        EnterAdminCredentials.Show();

                        // Events are attached only to a new dialog, so a reused dialog keeps its
                        // single set of handlers.
                        EnterAdminCredentials.CloseDialog += EnterAdminCredentials_CloseDialog;
                        EnterAdminCredentials.EnterAdminCredentialsContent.HideStreamerView += EnterAdminCredentialsContent_HideStreamerView;
                        EnterAdminCredentials.EnterAdminCredentialsContent.ShowStreamerView += EnterAdminCredentialsContent_ShowStreamerView;
                    }
                }
                else
                {
                    Logger.Error(message: "Empty auto logon public key");

                    string GetAutoLogonPublicKeyMsg = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.GetAutoLogonPublicKey);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(GetAutoLogonPublicKeyMsg);

                    MenuItemsCommandsHelper.PromptAtCustomerEnd.Execute(this);
                }

                if (CurrentViewModel?.GetType() != typeof(StreamerViewModel))
                {
                    StreamerViewNavigationService.Navigate();
                    string NotifyWindowResizingFinished = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(NotifyWindowResizingFinished);
                }
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private async void EnterAdminCredentials_CloseDialog()
        {
            try
            {
                if (CurrentViewModel?.GetType() == typeof(ScreenSharingBlockedDueToAdminLevelActionViewModel))
                {
                    /// Screen sharing is blocked due to UAC and the credential manager was opened to sort this issue.
                    /// 
                    /// Do nothing, because ...
                    /// a) If the user chooses to take the admin route, then the credentials will be applied via the 
                    ///    connection manager and there won't be a need to navigate to the StreamerView manually. This
                    ///    is because the connection manager automatically navigates to the StreamerView.
                    /// 
                    /// b) If the user chooses NOT to take the admin route, then the user has no other choice but to walk
                    ///    away from this session.
                }
                else if (CurrentViewModel?.GetType() != typeof(StreamerViewModel))
                {
                    await StreamerViewNavigationService.Navigate();
                    string NotifyWindowResizingFinished = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(NotifyWindowResizingFinished);
                }

                // Detaches all three events, so only the next newly created dialog is wired up.
                // The response handler does the same before closing windows on success.
                EnterAdminCredentials.CloseDialog -= EnterAdminCredentials_CloseDialog;
                EnterAdminCredentials.EnterAdminCredentialsContent.HideStreamerView -= EnterAdminCredentialsContent_HideStreamerView;
                EnterAdminCredentials.EnterAdminCredentialsContent.ShowStreamerView -= EnterAdminCredentialsContent_ShowStreamerView;
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Mirrors window resizing: resize-started is sent before leaving the streamer view for the
        /// fill view. EnterAdminCredentialsContent_ShowStreamerView sends resize-ended after coming
        /// back.
        /// </summary>
        private async void EnterAdminCredentialsContent_HideStreamerView()
        {
            try
            {
                string NotifyWindowResizingStarted = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeStarted);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(NotifyWindowResizingStarted);

                await ResizingFillViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private async void EnterAdminCredentialsContent_ShowStreamerView()
        {
            try
            {
                await StreamerViewNavigationService.Navigate();
                string NotifyWindowResizingFinished = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(NotifyWindowResizingFinished);
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Keeps a single notice per title. An open dialog whose title matches the unattended-setup
        /// resource is activated. Otherwise a new one is shown, with TechnicianMail put into the
        /// {0} slot of the resource text.
        /// </summary>
        private void RenderingEngineMsgsProcessor_NotifyUnattendedAlreadyConfigured(object sender, string TechnicianMail)
        {
            try
            {
                if (Application.Current.Windows.OfType<DialogWithNoButton>().Any())
                {
                    foreach (var Dialog in Application.Current.Windows.OfType<DialogWithNoButton>())
                    {
                        // Dialogs are matched by title text, so a DialogWithNoButton with any
                        // other title does not count.
                        if(Dialog.DialogTitle == Application.Current.Resources["SetupUnattendedAccess"].ToString())
                        {
                            Dialog.Activate();
                            return;
                        }
                    }
                }

                DialogWithNoButton UnattendedAccessAlreadyConfiguredDialog = new DialogWithNoButton
                        (
                            Application.Current.Resources["SetupUnattendedAccess"].ToString(),
                            string.Format(Application.Current.Resources["UnattendedAccessAlreadyConfigured"].ToString(), TechnicianMail)
                        )
                {
                    Owner = Application.Current.MainWindow
                };
                UnattendedAccessAlreadyConfiguredDialog.Show();
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Returns true to keep the window open because an end-session confirmation is shown.
        /// Returns false to let it close after the logger and keyboard hook are shut down. The
        /// prompt appears only while both the engine and toolbar handles are non-zero, so after the
        /// engine closes the viewer, or when a session ends before sharing, closing goes straight
        /// through.
        /// </summary>
        public bool HandleCloseViewerUI()
        {
            try
            {
                if (RenderingEngineHandle != IntPtr.Zero && ToolbarProxyHandle != IntPtr.Zero)
                {
                    Logger.Info(message: "Waiting for end session confirmation");
                    if (HandleEndSessionAreYouSureDialog())
                        return true;
                }
                
                Logger.Info(message: "Closing Application");
                Logger.Instance.DestroyLogger();
                SystemKeyboardEventsCapturer.DetachKeyboardHook();
                return false;
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                // A failure lets the window close.
                return false;
            }
        }

        /// <summary>
        /// Only the streamer view reacts. Resize-started goes out before the fill view replaces it.
        /// </summary>
        public async Task HandleAppSizeChangedStartedEvent()
        {
            try
            {
                if (CurrentViewModel?.GetType() == typeof(StreamerViewModel))
                {
                    string ViewerSizeChangeStarted = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeStarted);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeStarted);

                    await ResizingFillViewNavigationService.Navigate();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Only the fill view, placed by a resize or by the credentials dialog, is replaced.
        /// Navigation comes first and resize-ended second.
        /// </summary>
        public async Task HandleAppSizeChangedEndedEvent()
        {
            try
            {
                if (CurrentViewModel?.GetType() == typeof(ResizingFillViewModel))
                {
                    await StreamerViewNavigationService.Navigate();
                    string ViewerSizeChangeEnded = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerSizeChangeEnded);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        public async Task HandleAppLocationChangedEvent()
        {
            try
            {
                /// The following code can only execute for the scenario wherein the viewer window is moved.
                /// For other situations, the rendering engine is not even visible.
                if (CurrentViewModel?.GetType() == typeof(StreamerViewModel))
                {
                    // Delay(1) makes the method yield before sending, so the send runs as a
                    // continuation instead of inside the caller's event.
                    await Task.Delay(1);
                    string ViewerLocationChanged = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerLocationChanged);
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerLocationChanged);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        public async Task HandleAppStateChangedEvent(WindowState CurrentState)
        {
            try
            {
                // Only send the event if the rendering engine is expected to be visible
                if (CurrentViewModel?.GetType() == typeof(StreamerViewModel))
                {
                    await Task.Delay(1);
                    // The window state name is sent as data, for example "Maximized" or
                    // "Minimized".
                    string ViewerStateChanged = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ViewerStateChanged, CurrentState.ToString());
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(ViewerStateChanged);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        public async Task HandleSystemDisplaySettingsChangedEvent()
        {
            try
            {
                // Full screen is re-applied after a display change only while streaming in full
                // screen.
                if (CurrentViewModel?.GetType() == typeof(StreamerViewModel))
                {
                    await Task.Delay(1);
                    if (ViewerUIStates.FullScreenModeActive)
                    {
                        MenuItemsCommandsHelper.FullScreen.Execute(Commands.FullScreenCommands.EnsureFullScreenDueToDisplaySettingsChanged);
                    }
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
        
        /// <summary>
        /// Unlike HandleKeyboardEvent, a focused search box only suppresses the warning: with
        /// control available the key is sent anyway. It waits 10 ms before sending and has no
        /// hotkey form.
        /// </summary>
        public async Task HandleCapsLockPressedEvent(bool IsKeyUp, int VirtualKeyCode)
        {
            try
            {
                if (ShouldForegroundWindowAcceptKeyboardEvent())
                {
                    // Without control permission, Caps Lock is not sent. Unless it was typed in
                    // the search box, the technician is offered a request-control link instead.
                    if (!ViewerPermissions.CheckIfControlAvailable())
                    {
                        if (!ViewerUIStates.IsSearchBoxFocused)
                        {
                            NotificationService.ShowNewNotification(Commands.NotificationSeverity.Warning
                                , Application.Current.Resources["CantCaptureMouseOrKeyboardEventsSinceNoControl"].ToString()
                                , Application.Current.Resources["ClickHere"].ToString()
                                , MenuItemsCommandsHelper.RequestControl
                            );
                        }
                        return;
                    }

                    await Task.Delay(10);
                    string MsgToRenderingEngine = string.Empty;
                    if (IsKeyUp)
                    {
                        MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyUp, VirtualKeyCode.ToString());
                    }
                    else
                    {
                        MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyDown, VirtualKeyCode.ToString());
                    }
                    ChauffeurToRenderingEngine.SendMsgToRenderingEngine(MsgToRenderingEngine);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// True only when the engine window, the video canvas or the active main window has focus,
        /// the main window is not minimized, and the streamer view is current. For example, a
        /// minimized main window blocks input even while the engine window is in front.
        /// </summary>
        private bool ShouldForegroundWindowAcceptKeyboardEvent()
        {
            try
            {
                IntPtr ForegroundWindowHandle = Native.NativeMethods.GetForegroundWindow();
                return (ForegroundWindowHandle == RenderingEngineHandle || ForegroundWindowHandle == VideoCanvasHandle || Application.Current.MainWindow.IsActive) && Application.Current.MainWindow.WindowState != WindowState.Minimized && CurrentViewModel?.GetType() == typeof(StreamerViewModel);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
            // Reached only after an exception, so input is not forwarded.
            return false;
        }

        /// <summary>
        /// True means the key was handled here and should not be processed further. That covers a
        /// key meant for the remote screen that was sent or refused because control is not
        /// available, and an exception. False means the key was not meant for the remote screen
        /// because the foreground check failed or the search box has focus.
        /// </summary>
        public bool HandleKeyboardEvent(bool IsKeyUp, int VirtualKeyCode, bool UseHotKeyMethod = false)
        {
            try
            {
                if (ShouldForegroundWindowAcceptKeyboardEvent())
                {
                    if (!ViewerUIStates.IsSearchBoxFocused)
                    {
                        if (!ViewerPermissions.CheckIfControlAvailable())
                        {
                            NotificationService.ShowNewNotification(Commands.NotificationSeverity.Warning
                                , Application.Current.Resources["CantCaptureMouseOrKeyboardEventsSinceNoControl"].ToString()
                                , Application.Current.Resources["ClickHere"].ToString()
                                , MenuItemsCommandsHelper.RequestControl
                            );
                            return true;
                        }

                        string MsgToRenderingEngine = string.Empty;
                        // The two flags give four message kinds. UseHotKeyMethod true with IsKeyUp
                        // false sends KeyboardKeyDownWithHotKey, and the key code goes out as
                        // decimal text, so 65 becomes "65".
                        if (UseHotKeyMethod)
                        {
                            if (IsKeyUp)
                            {
                                MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyUpWithHotKey, VirtualKeyCode.ToString());
                            }
                            else
                            {
                                MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyDownWithHotKey, VirtualKeyCode.ToString());
                            }
                        }
                        else 
                        {
                            if (IsKeyUp)
                            {
                                MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyUp, VirtualKeyCode.ToString());
                            }
                            else
                            {
                                MsgToRenderingEngine = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyDown, VirtualKeyCode.ToString());
                            }
                        }

                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(MsgToRenderingEngine);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return true;
            }
        }

        /// <summary>
        /// Detaches itself from the command first, so the command ends a session only once. It
        /// stops both timers, leaves full screen and closes every other window. It then shows the
        /// summary if sharing ever started; otherwise it zeroes the engine handle and closes the
        /// main window, which keeps HandleCloseViewerUI from prompting.
        /// </summary>
        private async void EndSessionCommand_NavigateToSessionSummary()
        {
            try
            {
                (MenuItemsCommandsHelper.EndSession as Commands.EndSessionCommand).NavigateToSessionSummary -= EndSessionCommand_NavigateToSessionSummary;
                StopSessionDurationTimer?.Invoke();
                StopSessionRecordingTimer();

                if(ViewerUIStates.FullScreenModeActive)
                {
                    MenuItemsCommandsHelper.FullScreen.Execute(Commands.FullScreenCommands.ExitFullScreenMode);
                }
                CloseAllIrrelevantDialogs();

                if (CanMoveToSessionSummary)
                {
                    await SessionSummaryViewNavigationService.Navigate();
                    // The summary view must be current before this event, because
                    // PopulateSessionSummaryDetails casts the current view model to it.
                    PopulateSessionSummaryDetailsEvent?.Invoke();
                }
                else
                {
                    RenderingEngineHandle = IntPtr.Zero;
                    Application.Current?.MainWindow?.Close();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// The listener's callback. Each engine message passes through here to the processor, whose
        /// events reach the handlers above.
        /// </summary>
        public void HandleParsedMessageFromRenderingEngine(string Message)
        {
            try
            {
                RenderingEngineMsgsProcessor.HandleParsedMessageFromRenderingEngine(Message);
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void LicenseManager_UpdateIsViewOnlyAccess(object sender, bool IsViewOnlyAccess)
        {
            try
            {
                // View-only access removes control; anything else grants it.
                if(IsViewOnlyAccess)
                    ViewerPermissions.IsControlAvailable = false;
                else
                    ViewerPermissions.IsControlAvailable = true;
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void SessionRecordingTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Comparing with false skips ticks both while paused (true) and while recording is
                // off (null). After 3725 counted ticks the tooltip shows 01:02:05.
                if (SessionRecordingDetails?.IsRecordingPaused == false)
                {
                    SessionRecordingTimeSpan = SessionRecordingTimeSpan.Add(TimeSpan.FromSeconds(1));
                    RemoteSystemDetailsTooltip = string.Format("{0}  |  {1} - {2:hh\\:mm\\:ss}", Application.Current.Resources["DeviceDetails"], Application.Current.Resources["SessionRecording.InProgress"], SessionRecordingTimeSpan);
                }
            }
            catch (Exception E)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, E);
            }
        }

        /// <summary>
        /// IsRecordingPaused has three states: null means not recording, false means counting, true
        /// means paused. Enabled automatic recording shows a notice and resumes. Disabled recording
        /// clears the state. Started on-demand recording resumes. Paused or not-yet-started
        /// on-demand recording pauses, unless the state is already null.
        /// </summary>
        private void SessionRecordingDetails_UpdatedSessionProperties()
        {
            try
            {
                if (SessionRecordingDetails.RecordStatus == RecordStatus.Enabled && SessionRecordingDetails.RecordingType == RecordingType.Automatic)
                {
                    // The task is not awaited, but its Delay(0) does not yield, so the notice is
                    // shown before the timer resumes.
                    NotifyUser(Commands.NotificationSeverity.Info, Application.Current.Resources["Notify.SessionRecording.Started"].ToString(), Commands.HyperlinkID.DefaultHyperlinkCommand);
                    ResumeSessionRecordingTimer();
                }
                else if(SessionRecordingDetails.RecordStatus != RecordStatus.Enabled || SessionRecordingDetails.RecordingType == RecordingType.Disabled)
                {
                    // Null stops the counting without stopping the timer, because ticks count only
                    // on false.
                    SessionRecordingDetails.IsRecordingPaused = null;
                }
                else if(SessionRecordingDetails.OnDemandSessionRecordingStatus == OnDemandSessionRecordingStatus.Started)
                {
                    ResumeSessionRecordingTimer();
                }
                else if (SessionRecordingDetails.OnDemandSessionRecordingStatus == OnDemandSessionRecordingStatus.NotStartedOrPaused && (SessionRecordingDetails.IsRecordingPaused != null))
                {
                    PauseSessionRecordingTimer();
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Runs on its own thread and blocks on the request. It needs representation.map with city
        /// and country. It writes "City, Country" with the first letter upper case and the rest
        /// lower case, so "NEW YORK" and "UNITED STATES" become "New york, United states". Failures
        /// are only logged.
        /// </summary>
        private void GetAgentLocationRoutine()
        {
            try
            {
                Task<string> LocationAPIResponse = HttpClientService.MakeHttpRequestForNonFileContentType(APIType.AgentLocation, null, null, ContentType.PlainText, HttpMethodType.Get);
                if (!LocationAPIResponse.Result.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    // The response is compared with the resource's failure text before parsing,
                    // the same sentinel the configuration call is checked against.
                    JObject LocationAPIResponseJson = JObject.Parse(LocationAPIResponse.Result);
                    if(LocationAPIResponseJson.ContainsKey("representation"))
                    {
                        JObject LocationAPIRepresentation = LocationAPIResponseJson["representation"].ToObject<JObject>();
                        if (LocationAPIRepresentation.ContainsKey("map"))
                        {
                            JObject LocationAPIMap = LocationAPIRepresentation["map"].ToObject<JObject>();

                            string AgentCity = char.ToUpper(LocationAPIMap["city"].ToObject<string>()[0]) + LocationAPIMap["city"].ToObject<string>().ToLower().Substring(1);
                            string AgentCountry = char.ToUpper(LocationAPIMap["country"].ToObject<string>()[0]) + LocationAPIMap["country"].ToObject<string>().ToLower().Substring(1);
                            AgentDetails.AgentLocation = AgentCity + ", " + AgentCountry;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Must run while the summary view is current, as the end-session path ensures before
        /// raising PopulateSessionSummaryDetailsEvent. With any other view the cast yields null and
        /// the call fails into the crash handler.
        /// </summary>
        public void PopulateSessionSummaryDetails(string SessionDuration)
        {
            try
            {
                SessionDetails.SessionDuration = SessionDuration;
                (this.CurrentViewModel as SessionSummaryViewModel).PopulateSessionSummaryView(SessionDetails, AgentDetails);
            }
            catch (Exception E)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, E);
            }
        }

        /// <summary>
        /// The crash handler keeps only the start time, the same value the crash-relaunch path in
        /// the sharing-started handler stores.
        /// </summary>
        public void IfSessionDurationTimerStarted(bool IsStarted, DateTime SharingStartedTime)
        {
            try
            {
                CrashHandler.Instance.SharingStartedTime = SharingStartedTime;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Asks the processor to trigger unsubscription, then raises UnsubscribeAllEvents for other
        /// listeners.
        /// </summary>
        private async Task UnsubscribeAllIrrelevantEvents()
        {
            try
            {
                await Task.Delay(0);

                RenderingEngineMsgsProcessor.TriggerUnsubscribeAllEvents();
                UnsubscribeAllEvents?.Invoke();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Closes every window except the main one. Its Delay(0) await does not yield, so callers
        /// that do not await it still have all windows closed before they continue.
        /// </summary>
        public async Task CloseAllIrrelevantDialogs()
        {
            try
            {
                await Task.Delay(0);
                foreach (Window window in Application.Current.Windows)
                {
                    if (window != Application.Current.MainWindow)
                    {
                        window.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Leaves full screen, then shows the join-timeout page.
        /// </summary>
        public async Task CustomerJoinDurationTimerExceeded()
        {
            try
            {
                if (ViewerUIStates.FullScreenModeActive)
                {
                    MenuItemsCommandsHelper.FullScreen.Execute(Commands.FullScreenCommands.ExitFullScreenMode);
                }
                await CustomerJoinDurationTimerExceededViewNavigationService.Navigate();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Returns false when the response is the resource's failure text, lacks representation, or
        /// throws while parsing. The three section parsers catch their own errors, so a response
        /// with a bad section still returns true, with only the sections that parsed applied. The
        /// expected shape is
        /// {"representation":{"session_details":{...},"gateway_details":{...},"client_details":{...}}}.
        /// </summary>
        private bool ParseSessionConfigAPIResponse(string SessionConfigAPIResponse)
        {
            try
            {
                if (SessionConfigAPIResponse.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                    return false;

                JObject SessionConfigAPIResponseJson = JObject.Parse(SessionConfigAPIResponse);
                if (!SessionConfigAPIResponseJson.ContainsKey("representation"))
                    return false;

                JObject SessionConfigRepresentation = SessionConfigAPIResponseJson["representation"].ToObject<JObject>();
                ParseSessionDetails(SessionConfigRepresentation);
                ParseGatewayDetails(SessionConfigRepresentation);
                ParseClientDetails(SessionConfigRepresentation);

                return true;
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// key_valid_till defaults to "0". The type "DM" enables the demo option, and
        /// "UNATTENDED_ACCESS" marks an unattended session with validity forced to "0". A missing
        /// or empty type is logged and leaves both flags unchanged.
        /// </summary>
        private void ParseSessionDetails(JObject Representation)
        {
            try
            {
                if (!Representation.ContainsKey("session_details"))
                    return;

                JObject SessionDetails = Representation["session_details"].ToObject<JObject>();
                this.SessionDetails.KeyValidTill = ReadJsonStringValue(SessionDetails, "key_valid_till", "0");

                string SessionType = ReadJsonStringValue(SessionDetails, "type", string.Empty);
                if (string.IsNullOrEmpty(SessionType))
                {
                    Logger.Error(message: "No type in session configuration response");
                    return;
                }
                this.SessionDetails.IsDemoOptionEnabled = SessionType.Equals("DM");
                this.SessionDetails.IsSessionURS = SessionType.Equals("UNATTENDED_ACCESS");
                if (this.SessionDetails.IsSessionURS)
                {
                    this.SessionDetails.KeyValidTill = "0";
                }
            }
            catch(Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void ParseGatewayDetails(JObject Representation)
        {
            try
            {
                if (!Representation.ContainsKey("gateway_details"))
                    return;

                JObject GatewayDetails = Representation["gateway_details"].ToObject<JObject>();

                // Each lambda stores the pair for one gateway list. A missing list leaves both of
                // its fields as they were.
                ParseAndAssignGateways(GatewayDetails, "gateway_servers", (string Primary, string Secondary) => { this.SessionDetails.GatewayServer = Primary; this.SessionDetails.AlternateGatewayServer = Secondary; });
                ParseAndAssignGateways(GatewayDetails, "file_transfer_gateways", (string Primary, string Secondary) => { this.SessionDetails.FileTransferGateway = Primary; this.SessionDetails.AlternateFileTransferGateway = Secondary; });
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void ParseAndAssignGateways(JObject GatewayDetails, string Key, Action<string, string> AssignGateways)
        {
            try
            {
                if (!GatewayDetails.ContainsKey(Key))
                    return;

                // A value that is not an array throws here and is logged, so the assignment is not
                // made.
                FetchGateways(GatewayDetails[Key].ToObject<JArray>(), out string PrimaryGateway, out string SecondaryGateway);
                AssignGateways.Invoke(PrimaryGateway, SecondaryGateway);
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Takes the first two entries: ["a","b","c"] gives primary "a" and secondary "b", ["a"]
        /// leaves the secondary empty, and an empty array leaves both empty.
        /// </summary>
        private void FetchGateways(JArray Gateways, out string PrimaryGateway, out string SecondaryGateway)
        {
            PrimaryGateway = SecondaryGateway = string.Empty;
            try
            {
                if (Gateways.Count > 0)
                {
                    PrimaryGateway = Gateways[0].ToObject<string>();
                }
                if (Gateways.Count > 1)
                {
                    SecondaryGateway = Gateways[1].ToObject<string>();
                }
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Missing keys leave the client ID and token empty.
        /// </summary>
        private void ParseClientDetails(JObject Representation)
        {
            try
            {
                if (!Representation.ContainsKey("client_details"))
                    return;

                JObject ClientDetails = Representation["client_details"].ToObject<JObject>();

                this.SessionDetails.ClientID = ReadJsonStringValue(ClientDetails, "client_id", string.Empty);
                this.SessionDetails.ClientToken = ReadJsonStringValue(ClientDetails, "client_token", string.Empty);
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the default when the key is missing or its value cannot become a string. A key
        /// that is present with JSON null yields null, not the default.
        /// </summary>
        private string ReadJsonStringValue(JObject ParsedData, string Key, string DefaultValue)
        {
            try
            {
                if (ParsedData.ContainsKey(Key))
                    return ParsedData[Key].ToObject<string>();
            }
            catch (Exception)
            {
                Logger.Error(message: "Error: Unable to Parse Json Key : " + Key);
            }
            return DefaultValue;
        }

        /// <summary>
        /// Returns true whenever a confirmation is on screen, reusing an open end-session dialog
        /// rather than opening a second. Only an exception returns false, which lets the window
        /// close. Dialogs of other AreYouSure types are not counted.
        /// </summary>
        private bool HandleEndSessionAreYouSureDialog()
        {
            try
            {
                AreYouSure AreYouSureDialog = Application.Current.Windows.OfType<AreYouSure>().FirstOrDefault(Dialog => Dialog.AreYouSureDialogType == AreYouSureDialogType.EndSession);
                if (AreYouSureDialog != null)
                {
                    AreYouSureDialog.Activate();
                    return true;
                }

                AreYouSureDialog = new AreYouSure(AreYouSureDialogType.EndSession, MenuItemsCommandsHelper.EndSession);
                AreYouSureDialog.Owner = Application.Current.MainWindow;
                AreYouSureDialog.Show();
                return true;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
            return false;
        }

        /// <summary>
        /// On failure this returns an empty string after logging, and the crash handler is invoked.
        /// Callers on the UI thread wait on its Result, so it does not resume on that thread.
        /// </summary>
        private async Task<string> GetSessionPropsFromServer()
        {
            // Starts empty, so a failed request returns an empty string.
            string SessionPropsAPIResponse = string.Empty;
            try
            {
                SessionPropsAPIResponse = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SessionProperties, null, null, ContentType.PlainText, HttpMethodType.Get).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Fatal(message: "Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
            return SessionPropsAPIResponse;
        }

        /// <summary>
        /// Only an active recording can pause. The timer keeps ticking but each tick skips
        /// counting, and the tooltip switches to the device text and the paused text joined by a
        /// bar.
        /// </summary>
        private void PauseSessionRecordingTimer()
        {
            try
            {
                if (SessionRecordingDetails.IsRecordingPaused != null)
                {
                    SessionRecordingDetails.IsRecordingPaused = true;
                    RemoteSystemDetailsTooltip = string.Format("{0}  |  {1}", Application.Current.Resources["DeviceDetails"], Application.Current.Resources["SessionRecording.IsPaused"]);
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Starts the timer only from the null state, so resuming after a pause just sets the flag
        /// back to false.
        /// </summary>
        private void ResumeSessionRecordingTimer()
        {
            try
            {
                if (SessionRecordingDetails.IsRecordingPaused == null)
                {
                    SessionRecordingTimer.Start();
                }
                SessionRecordingDetails.IsRecordingPaused = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Stops the timer, marks recording as off and restores the plain tooltip. The elapsed
        /// total is kept.
        /// </summary>
        private void StopSessionRecordingTimer()
        {
            try
            {
                SessionRecordingTimer.Stop();

                SessionRecordingDetails.IsRecordingPaused = null;
                RemoteSystemDetailsTooltip = Application.Current.Resources["DeviceDetails"].ToString();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
