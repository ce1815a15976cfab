/*
 * Backs the view that hosts the rendering engine's window. The constructor hands one shared
 * message processor to a set of feature detail objects and wraps the main view model's engine
 * handle in an ImageWindowHost. When that host loads, the main window's handle is sent to the
 * engine as the hosted-successfully message. On an engine crash event, the host is disposed and
 * rebuilt around the new handle, with the same Loaded handler attached, so the handshake runs
 * again. Unload and unsubscribe signals detach handlers, and most failures go to the crash handler
 * with a relaunch request.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Interop;
using ViewerUI.Models;
using ViewerUI.Models.FeatureDetails;
using ViewerUI.Services;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Helpers;

namespace ViewerUI.ViewModels
{
    //NOTE 1: This class has been used in StreamerView.xaml.cs. So, while making changes here, please make sure that it doesn't break StreamerView.xaml.cs
    //NOTE 2: This class inherits INotifyPropertyChanged, incase if you wanna make any UI control binded to view-model
    public class StreamerViewModel : ViewModelBase
    {
        /// <summary>
        /// Channel for every outgoing message to the engine. It is readonly and set once in the
        /// constructor, so a crash swaps the host window but keeps this channel.
        /// </summary>
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        public ImageWindowHost HostedWindow { get; set; }
        /// <summary>
        /// Raised first in the crash handler, before the old host is disposed and replaced.
        /// </summary>
        public event Action RenderingEngineCrashed;
        /// <summary>
        /// Relays MainViewModel's unload event. It fires at most once per instance because the
        /// relaying handler unsubscribes itself.
        /// </summary>
        public event Action UnloadRenderingEngineFromStreamerViewPage;
        public MenuItemsCommandsHelper MenuItemsCommandsHelper { get; }
        public SessionDetails SessionDetails { get; set; }
        public ViewerPermissions ViewerPermissions { get; set; }
        public ViewerUIStates ViewerUIStates { get; set; }
        public ImageQualityDetails ImageQualityDetails { get; set; }
        public RemoteCursorDetails RemoteCursorDetails { get; set; }
        public ScreenSizeDetails ScreenSizeDetails { get; set; }
        public InviteTechnicianDetails InviteTechnicianDetails { get; set; }
        public ShareMyScreenDetails ShareMyScreenDetails { get; set; }
        public ElevateToAdminModeDetails ElevateToAdminModeDetails { get; set; }
        public RemoteAudioDetails RemoteAudioDetails { get; set; }
        public SendCADDetails SendCADDetails { get; set; }
        public RemoteInputDetails RemoteInputDetails { get; set; }
        public BlackenScreenDetails BlackenScreenDetails { get; set; }
        public SendClipboardKeystrokesDetails SendClipboardKeystrokesDetails { get; set; }
        public RemoteControlDetails RemoteControlDetails { get; set; }
        public ScreenshotDetails ScreenshotDetails { get; set; }
        public RemotePrintDetails RemotePrintDetails { get; set; }
        public FileTransferDetails FileTransferDetails { get; set; }
        public ChatDetails ChatDetails { get; set; }
        public SessionNotesDetails SessionNotesDetails { get; set; }
        public MonitorDetails MonitorDetails { get; set; }
        public SetupUnattendedAccessDetails SetupUnattendedAccessDetails { get; set; }
        public RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        /// <summary>
        /// Builds the protocol payloads that HostedWindowLoaded and MonitorDetails_SwitchedMonitor
        /// send through ChauffeurToRenderingEngine.
        /// </summary>
        private CommToRenderingEngineFormatter CommToRenderingEngineFormatter { get; set; }
        public MainViewModel MainViewModel { get; private set; }
        public QuickLaunchDetails QuickLaunchDetails { get; set; }
        public AdministratorTaskDetails AdministratorTaskDetails { get; set; }
        public PowerOptionDetails PowerOptionDetails { get; set; }
        public SessionRecordingDetails SessionRecordingDetails { get; set; }

        public StreamerViewModel(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                 SessionDetails SessionDetails, ViewerPermissions ViewerPermissions,
                                 ViewerUIStates ViewerUIStates, MenuItemsCommandsHelper MenuItemsCommandsHelper,
                                 ChauffeurToRenderingEngine ChauffeurToRenderingEngine, Models.LicenseDetails.LicenseManager LicenseManager,
                                 MainViewModel MainViewModel)
        {
            // A failure anywhere below, such as a null MainViewModel or processor, goes to the
            // crash handler with a relaunch request and leaves every later member unset.
            try
            {
                Logger.Info("Initializing StreamerViewModel");
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // These two processor subscriptions are the ones
                // RenderingEngineMsgsProcessor_UnsubscribeAllEvents later removes.
                this.RenderingEngineMsgsProcessor.RenderingEngineCrashEvent += RenderingEngineMsgsProcessor_RenderingEngineCrashEvent;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.MainViewModel = MainViewModel;
                // MainViewModel must be assigned before the lines below that read its
                // AgentDetails, RenderingEngineHandle and SessionRecordingDetails.
                this.MainViewModel.UnloadRenderingEngineFromStreamerView += MainViewModel_UnloadRenderingEngineFromStreamerView;
                this.SessionDetails = SessionDetails;
                this.ViewerPermissions = ViewerPermissions;
                this.ViewerUIStates = ViewerUIStates;
                this.MenuItemsCommandsHelper = MenuItemsCommandsHelper;

                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;

                // Every detail object gets the same processor instance. Some also receive
                // LicenseManager, SessionDetails or MainViewModel.AgentDetails.
                ScreenSizeDetails = new ScreenSizeDetails(RenderingEngineMsgsProcessor);
                RemoteCursorDetails = new RemoteCursorDetails(RenderingEngineMsgsProcessor);
                ImageQualityDetails = new ImageQualityDetails(RenderingEngineMsgsProcessor);

                InviteTechnicianDetails = new InviteTechnicianDetails(RenderingEngineMsgsProcessor, LicenseManager);
                ShareMyScreenDetails = new ShareMyScreenDetails(RenderingEngineMsgsProcessor, LicenseManager);
                ElevateToAdminModeDetails = new ElevateToAdminModeDetails(RenderingEngineMsgsProcessor, LicenseManager, SessionDetails);
                RemoteAudioDetails = new RemoteAudioDetails(RenderingEngineMsgsProcessor);
                SendCADDetails = new SendCADDetails(RenderingEngineMsgsProcessor, LicenseManager);
                RemoteInputDetails = new RemoteInputDetails(RenderingEngineMsgsProcessor, LicenseManager);
                BlackenScreenDetails = new BlackenScreenDetails(RenderingEngineMsgsProcessor, LicenseManager);
                SendClipboardKeystrokesDetails = new SendClipboardKeystrokesDetails(RenderingEngineMsgsProcessor, LicenseManager);
                RemoteControlDetails = new RemoteControlDetails(RenderingEngineMsgsProcessor, LicenseManager);
                ScreenshotDetails = new ScreenshotDetails(RenderingEngineMsgsProcessor, LicenseManager);
                RemotePrintDetails = new RemotePrintDetails(RenderingEngineMsgsProcessor, LicenseManager);
                FileTransferDetails = new FileTransferDetails(RenderingEngineMsgsProcessor, LicenseManager);
                ChatDetails = new ChatDetails(RenderingEngineMsgsProcessor, LicenseManager);
                SessionNotesDetails = new SessionNotesDetails(RenderingEngineMsgsProcessor, LicenseManager);
                MonitorDetails = new MonitorDetails(RenderingEngineMsgsProcessor, LicenseManager, MainViewModel.AgentDetails);
                // After each monitor switch, a size-change-ended event is sent to the engine.
                MonitorDetails.SwitchedMonitor += MonitorDetails_SwitchedMonitor;
                // Must exist before the host loads or a monitor switch happens, since both
                // handlers use it to build their payloads.
                CommToRenderingEngineFormatter = new CommToRenderingEngineFormatter();

                // Wraps the engine handle current at construction time. A crash event later
                // replaces this host with one built around the new handle.
                HostedWindow = new ImageWindowHost(this.MainViewModel.RenderingEngineHandle);

                QuickLaunchDetails = new QuickLaunchDetails(RenderingEngineMsgsProcessor, MainViewModel.AgentDetails);
                AdministratorTaskDetails = new AdministratorTaskDetails(RenderingEngineMsgsProcessor);
                PowerOptionDetails = new PowerOptionDetails(RenderingEngineMsgsProcessor, LicenseManager);
                SetupUnattendedAccessDetails = new SetupUnattendedAccessDetails(RenderingEngineMsgsProcessor, SessionDetails, LicenseManager);
                // Taken from MainViewModel instead of newly built, unlike the other detail objects
                // here.
                SessionRecordingDetails = MainViewModel.SessionRecordingDetails;

                // Hooked last, after the formatter and chauffeur are assigned, which the handshake
                // in HostedWindowLoaded depends on.
                HostedWindow.Loaded += HostedWindowLoaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void HostedWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The processor's flag is set before the handshake message is sent.
                RenderingEngineMsgsProcessor.IsHostedWindowLoaded = true;
                var currentWindow = Application.Current.MainWindow;
                // The handle sent is the application's main window, not the engine's window.
                // ToString renders it in decimal text for the payload.
                var hostedWindowHandle = new WindowInteropHelper(currentWindow).Handle;
                var parentHandleStr = hostedWindowHandle.ToString();
                var data = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.ApplicationHostedSuccessfully, parentHandleStr);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(data);
                Logger.Info("HostedWindow Loaded Successfully");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// This will most likely be triggered by RenderingEngineMsgsProcessor Disconnect event
        /// as part of code flow. Trigger the event, dispose the hosted window and
        /// prepare for the new Handle.
        /// </summary>
        private void RenderingEngineMsgsProcessor_RenderingEngineCrashEvent(object sender, IntPtr NewRenderingEngineHandle)
        {
            try
            {
                // Subscribers run while the old host still exists, since disposal comes after.
                RenderingEngineCrashed?.Invoke();

                // Detaching before Dispose keeps the old host from calling HostedWindowLoaded. The
                // new host gets the same handler, so the hosted-successfully message is sent again
                // once it loads.
                HostedWindow.Loaded -= HostedWindowLoaded;
                HostedWindow.Dispose();

                HostedWindow = new ImageWindowHost(NewRenderingEngineHandle);
                HostedWindow.Loaded += HostedWindowLoaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                // Removes only the two processor subscriptions made in the constructor. The
                // MainViewModel and MonitorDetails subscriptions stay in place.
                RenderingEngineMsgsProcessor.RenderingEngineCrashEvent -= RenderingEngineMsgsProcessor_RenderingEngineCrashEvent;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, a failure here is only logged and is not sent to the
                // crash handler.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        private void MainViewModel_UnloadRenderingEngineFromStreamerView()
        {
            try
            {
                // Unsubscribing before raising the event makes this a one-shot relay, even if the
                // event fires again.
                MainViewModel.UnloadRenderingEngineFromStreamerView -= MainViewModel_UnloadRenderingEngineFromStreamerView;
                UnloadRenderingEngineFromStreamerViewPage?.Invoke();
                Logger.Info("Handled UnloadRenderingEngineFromStreamerView");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Send ViewerSizeChangeEnded message to RenderingEngine after a monitor switch.
        /// </summary>
        private void MonitorDetails_SwitchedMonitor()
        {
            try
            {
                // An event-only message with no payload, unlike the data message sent in
                // HostedWindowLoaded.
                var data = CommToRenderingEngineFormatter.FormSendEventProtocol(UIEventsToRenderingEngine.ViewerSizeChangeEnded);
                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(data);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
