/*
 * Declares the message vocabulary between the viewer UI and the rendering engine: MESSAGE_TYPE
 * classifies a message, and two enums name UI events, one for each direction. Every value is
 * written out explicitly, so an integer converted to one of these enums maps by number alone.
 * Renumbering a member or reusing a number changes the meaning of every value already in use. Each
 * enum's 0 member is a Default entry, and that is what an unset field of that type holds.
 */
using Newtonsoft.Json.Linq;

namespace ViewerUI.Services.Communication.Formatter
{
    public enum MESSAGE_TYPE
    {
        Default_Message_Type = 0,
        Ack = 1,
        UI_Interaction = 2,
        Data_Passing = 3,
        Event_Passing = 4,
        Notify_User = 5
    }

    /// <summary>
    /// Members mostly come in pairs or small sets naming opposite states, such as EnableChat and
    /// DisableChat; a new event takes the next free number, 77.
    /// </summary>
    public enum UIEventsFromRenderingEngine
    {
        DefaultUIEventsFromRenderingEngine = 0,
        MonitorCountLessThanOrEqualToOne = 1,
        MonitorCountMoreThanOne = 2,
        GiveUpControl = 3,
        RequestControl = 4,
        ResetToolbar = 5,
        ShowToolbar = 6,
        HideToolbar = 7,
        HideRemoteCursor = 8,
        ShowRemoteCursor = 9,
        ControlRevoked = 10,
        ControlRequestAccepted = 11,
        ControlRequestDenied = 12,
        EnableFileTransfer = 13,
        DisableFileTransfer = 14,
        SessionTypeURS = 15,
		SessionTypeRS = 16,
		EnableChat = 17,
        DisableChat = 18,
        /// <summary>
        /// These are fixed quality levels 100, 75, 50 and 25 plus Auto, while AutoUnCheck and
        /// AutoCheck name the two states of the auto option separately.
        /// </summary>
        ImageQuality100=19,
        ImageQuality75=20,
        ImageQuality50=21,
        ImageQuality25=22,
        ImageQualityAuto=23,
        ImageQualityAutoUnCheck=24,
        ImageQualityAutoCheck=25,
        FitToScreen=26,
        ActualSize=27,
        DisableShareMyScreen =28,
        EnableShareMyScreen =29,
        /// <summary>
        /// This is a three-state set: on, off, or not supported. BlackenScreen at 33 to 35 follows
        /// the same pattern.
        /// </summary>
        DisableRemoteInputActive=30,
        DisableRemoteInputInactive=31,
        DisableRemoteInputNotSupported=32,
        BlackenScreenActive=33,
        BlackenScreenInactive=34,
        BlackenScreenNotSupported=35,
        ControlAvailable=36,
        ControlNotAvailable=37,
        FocusShiftDueToResizeAtRenderingEngine=38,
        RemoteAudioInactive=39,
        RemoteAudioActive=40,
        MacAgentConnected=41,
        LinuxAgentConnected=42,
        ResetVideoCanvasHandle=43,
        TakeScreenshot=44,
        ShowControlRestrictionDialog=45,
        CloseViewer=46,
        SwitchPresenter=47,
        AgentConnectionDown=48,
        ShowCustomerInvitePage=49,
        AgentConnectedToGateway=50,
        AgentStartedScreenSharing=51,
        AgentDeclinedScreenSharing=52,
        AgentPausedScreenSharing=53,
        AgentStartedOrResumedScreenSharing=54,
        AgentLeft=55,
        AgentLoggingOff=56,
        TechnicianConnectionDown=57,
        ServerNotReachable=58,
        /// <summary>
        /// Values 59 to 62 name the stages of a remote reboot in increasing order, from initiated
        /// to reconnected.
        /// </summary>
        RebootInitiated=59,
        RebootUnderProcess=60,
        RebootDoneAndReconnecting=61,
        RebootReconnected=62,
        NeedIdleSessionConfirmation=63,
        SessionNotIdle=64,
        SessionTimedOut=65,
        InvalidSessionKey=66,
        ATTStopFromGateway=67,
        OpenEnterAdminCredentialsDialog=68,
        ServiceConfirmSuccess=69,
        ServiceConfirmFailure =70,
        ServiceAgentInstallationSuccess=71,
        ServiceAgentInstallationFailure=72,
        ImageAccessDenied = 73,
        BringAllWindowToForeground=74,
        OnDemandSessionRecordingStarted = 75,
        OnDemandSessionRecordingStopped = 76
    }

    public enum UIEventsToRenderingEngine
    {
        DefaultUIEventsToRenderingEngine = 0,
        ApplicationHostedSuccessfully = 1,
        ViewerLocationChanged = 2,
        ViewerStateChanged = 3,
        ViewerSizeChangeStarted = 4,
        ViewerSizeChangeEnded = 5,
        SendInviteToTechnician = 6,
        SendInviteToCustomer = 7,
        IdleSessionTimeoutEndSession = 8,
        IdleSessionTimeoutKeepSession = 9,
        /// <summary>
        /// Key down and key up each come in a plain form and a with-hotkey form, numbered 10 to 13.
        /// </summary>
        KeyboardKeyDown = 10,
        KeyboardKeyUp = 11,
        KeyboardKeyDownWithHotKey = 12,
        KeyboardKeyUpWithHotKey = 13,
        EndSession = 14,
        ViewerUICrash = 15,
        CloseNativeViewer = 16,
        LaunchOldUI = 17,
        GetDeviceDetails=18,
        ChangeAgentResolution=19,
        SwitchMonitor=20,
        EnterAdminCredentials=21,
        PromptEnterAdminCredentialsAtAgentEnd=22,
        GetAutoLogonPublicKey=23,
        HideRenderingEngine=24,
        ElevateToAdminModeInProgress=25,
        ElevateToAdminModeNotInProgress=26,
        QuickLaunch=27,
        AdministratorTasks=28,
        PowerOptions=29,
        ForwardProtocol=30,
        EnableSessionRecording=31,
    }
}
