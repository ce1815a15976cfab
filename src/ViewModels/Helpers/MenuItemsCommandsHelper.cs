/*
 * Builds each menu command for the viewer once and exposes it through a property that only this
 * constructor assigns. One CommToRenderingEngineFormatter is shared by the commands that talk to
 * the rendering engine. Several commands receive other commands built earlier, such as
 * RequestControl, UserConfirmedYes and the various send, save and submit commands, so the order of
 * construction matters. If any constructor throws, the remaining properties stay null and the
 * exception goes to the crash handler with RelaunchNewUI.
 */
using System;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Models.FeatureDetails;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels.Helpers
{
    public class MenuItemsCommandsHelper
    {
        /// <summary>
        /// Properties have private setters and are set once in the constructor; a null value here
        /// means construction stopped early at an exception.
        /// </summary>
        public CommandBase Session { get; private set; }
        public CommandBase InviteTechnician { get; private set; }
        public CommandBase ShareMyScreen { get; private set; }
        public CommandBase SendCAD { get; private set; }
        public CommandBase SendClipboardKeystrokes { get; private set; }
        public CommandBase ChooseMonitor { get; private set; }
        public CommandBase HideRemoteCursor { get; private set; }
        public CommandBase RemoteAudio { get; private set; }
        public CommandBase RemotePrint { get; private set; }
        /// <summary>
        /// A single instance is handed to many of the commands below; in the two command classes
        /// shown, it feeds the ControlRestriction window.
        /// </summary>
        public CommandBase RequestControl { get; private set; }
        public CommandBase ElevateToAdminMode { get; private set; }
        public CommandBase BlackenScreen { get; private set; }
        public CommandBase DisableRemoteInput { get; private set; }
        public CommandBase Chat { get; private set; }
        public CommandBase FileTransfer { get; private set; }
        public CommandBase ScreenShotSaveAs { get; private set; }
        public CommandBase ScreenShot { get; private set; }
        public CommandBase MinimizeViewer { get; private set; }
        public CommandBase MaximizeViewer { get; private set; }
        public CommandBase ExitViewer { get; private set; }
        public CommandBase Size { get; private set; }
        public CommandBase ImageQualityAuto { get; private set; }
        /// <summary>
        /// Each fixed image-quality level has its own command type rather than one parameterised
        /// command.
        /// </summary>
        public CommandBase ImageQuality100 { get; private set; }
        public CommandBase ImageQuality75 { get; private set; }
        public CommandBase ImageQuality50 { get; private set; }
        public CommandBase ImageQuality25 { get; private set; }
        public CommandBase FullScreen { get; private set; }
        public CommandBase ShowToolbar { get; private set; }
        public CommandBase InviteCustomerViaEmailSendInvite { get; private set; }
        public CommandBase InviteCustomerViaEmail { get; private set; }
        public CommandBase InviteTechnicianSendInvite { get; private set; }
        public CommandBase CopyImageToClipboard { get; private set; }
        public CommandBase CopyTextToClipboard { get; private set; }
        public CommandBase UpgradePlan { get; private set; }
        public CommandBase EndSession { get; private set; }
        public CommandBase KeepSessionIdleSessionTimeout { get; private set; }
        /// <summary>
        /// One instance is shared by ShareMyScreen, AdministratorTask, PowerOption and
        /// SetupUnattendedAccess.
        /// </summary>
        public CommandBase UserConfirmedYes { get; private set; }
        public CommandBase SaveSessionNotes { get; private set; }
        public CommandBase SessionNotes { get; private set; }
        public CommandBase ApplyCredentials { get; private set; }
        public CommandBase ChooseFromCredentialManager { get; private set; }
        public CommandBase PromptAtCustomerEnd { get; private set; }
        public CommandBase SubmitFeedback { get; private set; }
        public CommandBase LeaveFeedback { get; private set; }
        public CommandBase GetDeviceDetails { get; private set; }
        public CommandBase RequestResolution { get; private set; }
        public CommandBase QuickLaunch { get; private set; }
        public CommandBase AdministratorTask { get; private set; }
        public CommandBase PowerOption { get; private set; }
        public CommandBase SetupUnattendedAccess { get; private set; }
        public CommandBase SessionRecording { get; private set; }

        /// <summary>
        /// Needs its arguments ready before any command exists; nothing here checks them for null,
        /// so a null dependency is simply passed into the commands.
        /// </summary>
        public MenuItemsCommandsHelper(SessionDetails SessionDetails, ChauffeurToRenderingEngine ChauffeurToRenderingEngine,
            RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, ViewerUIStates ViewerUIStates, ViewerPermissions ViewerPermissions,
            LicenseManager LicenseManager, HttpClientService HttpClientService, AgentDetails AgentDetails, 
            SessionRecordingDetails SessionRecordingDetails)
        {
            try
            {
                Logger.Info("Initializing MenuItems Commands Helper");
                // A single formatter is created here and shared by every command that takes one,
                // so it is not created per command.
                CommToRenderingEngineFormatter CommToRenderingEngineFormatter = new CommToRenderingEngineFormatter();

                // Commands with no dependencies come first; UserConfirmedYes must exist before the
                // commands that receive it further down.
                CopyImageToClipboard = new CopyImageToClipboardCommand();
                CopyTextToClipboard = new CopyTextToClipboardCommand();
                UpgradePlan = new UpgradePlanCommand();
                UserConfirmedYes = new UserConfirmedYesCommand();
                // GetDeviceDetails, EndSession and Session need only the chauffeur and the shared
                // formatter.
                GetDeviceDetails = new GetDeviceDetailsCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                EndSession = new EndSessionCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                // RequestControl is built before any command that receives it; moving it below
                // them would pass null into those constructors.
                RequestControl = new RequestControlCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                Session = new SessionCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                // The send-invite command is built first because InviteTechnician takes it as a
                // dependency.
                InviteTechnicianSendInvite = new InviteTechnicianSendInviteCommand(HttpClientService);
                // InviteTechnician gets the LicenseManager and the send command but no
                // rendering-engine channel.
                InviteTechnician = new InviteTechnicianCommand(LicenseManager, InviteTechnicianSendInvite);
                // ShareMyScreen is the first command to need both RequestControl and
                // UserConfirmedYes, which is why both are assigned above it.
                ShareMyScreen = new ShareMyScreenCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl, UserConfirmedYes);
                SendCAD = new SendCtrlAltDelCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                ChooseMonitor = new ChooseMonitorCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, LicenseManager);
                HideRemoteCursor = new HideRemoteCursorCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                RemoteAudio = new RemoteAudioCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                RemotePrint = new RemotePrintCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                ElevateToAdminMode = new ElevateToAdminModeCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                SendClipboardKeystrokes = new SendClipboardKeystrokesCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                BlackenScreen = new BlackenScreenCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                DisableRemoteInput = new DisableRemoteInputCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                // QuickLaunch and AdministratorTask get ViewerPermissions but not RequestControl.
                QuickLaunch = new QuickLaunchCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions);
                AdministratorTask = new AdministratorTasksCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, UserConfirmedYes);
                // PowerOption needs LicenseManager, SessionDetails, RequestControl and
                // UserConfirmedYes on top of the channel, so it also has to sit after both shared
                // commands.
                PowerOption = new PowerOptionsCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, SessionDetails, RequestControl, UserConfirmedYes);
                // Chat gets LicenseManager but no ViewerPermissions.
                Chat = new ChatCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, LicenseManager);
                FileTransfer = new FileTransferCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, LicenseManager, RequestControl);
                // ScreenShotSaveAs and CopyImageToClipboard, built at the top, must exist before
                // ScreenShot, which receives both along with the message processor.
                ScreenShotSaveAs = new ScreenShotSaveAsCommand();
                ScreenShot = new ScreenShotCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, RenderingEngineMsgsProcessor,
                    CopyImageToClipboard, ScreenShotSaveAs, ViewerPermissions, LicenseManager, RequestControl);
                // The window, size, image-quality and toolbar commands take only the chauffeur and
                // the shared formatter, so their order among themselves does not matter.
                MinimizeViewer = new MinimizeViewerCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                MaximizeViewer = new MaximizeViewerCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ExitViewer = new ExitViewerCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                Size = new SizeCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ImageQualityAuto = new ImageQualityAutoCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ImageQuality100 = new ImageQuality100Command(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ImageQuality75 = new ImageQuality75Command(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ImageQuality50 = new ImageQuality50Command(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                ImageQuality25 = new ImageQuality25Command(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                // FullScreen depends only on ViewerUIStates, not on the rendering-engine channel.
                FullScreen = new FullScreenCommand(ViewerUIStates);
                ShowToolbar = new ShowToolbarCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                RequestResolution = new RequestScreenResolutionCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                // The same send-then-dialog order applies here: InviteCustomerViaEmail wraps the
                // send command created just before it.
                InviteCustomerViaEmailSendInvite = new InviteCustomerViaEmailSendInviteCommand(HttpClientService);
                InviteCustomerViaEmail = new InviteCustomerViaEmailCommand(InviteCustomerViaEmailSendInvite);
                KeepSessionIdleSessionTimeout = new KeepSessionIdleSessionTimeoutCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter);
                // SaveSessionNotes comes before SessionNotes, which takes it plus its own
                // HttpClientService reference.
                SaveSessionNotes = new SaveSessionNotesCommand(HttpClientService, SessionDetails);
                SessionNotes = new SessionNotesCommand(SessionDetails, LicenseManager, SaveSessionNotes, HttpClientService);
                // These three credential commands all receive RequestControl and
                // ViewerPermissions; ChooseFromCredentialManager and PromptAtCustomerEnd each open
                // a ControlRestriction window when control is unavailable.
                ApplyCredentials = new ApplyCredentialsCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, RequestControl, HttpClientService, SessionDetails);
                ChooseFromCredentialManager = new ChooseCredentialsFromCredentialManagerCommand(HttpClientService, SessionDetails, ViewerPermissions, RequestControl);
                PromptAtCustomerEnd = new PromptAtCustomerEndCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, ViewerPermissions, RequestControl);
                // SubmitFeedback is built before LeaveFeedback, which takes it as its only
                // argument.
                SubmitFeedback = new SubmitFeedbackCommand(HttpClientService, SessionDetails, AgentDetails);
                LeaveFeedback = new LeaveFeedbackCommand(SubmitFeedback);
                // SetupUnattendedAccess receives both RequestControl and UserConfirmedYes, so it
                // has to stay after both of them.
                SetupUnattendedAccess = new SetupUnattendedAccessCommand(LicenseManager, HttpClientService, ViewerPermissions, SessionDetails, 
                    AgentDetails, RequestControl, UserConfirmedYes);
                // SessionRecordingDetails is used only by this command within this constructor.
                SessionRecording = new SessionRecordingCommand(ChauffeurToRenderingEngine, CommToRenderingEngineFormatter, SessionRecordingDetails);
            }
            catch (Exception e)
            {
                // One catch covers the whole constructor rather than each command, so one failing
                // command leaves its property and every later property null.
                Services.CrashHandler.CrashHandler.Instance.HandleCrash(Services.CrashHandler.CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
