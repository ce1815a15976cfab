/*
 * Holds the viewer's capability flags for data binding: menu enablement, remote print, control,
 * agent status, voice or video calls and file transfer. Each flag starts false and is then updated
 * by a matching event from the RenderingEngineMsgsProcessor, whose handler copies the event value
 * into the property. Every setter raises PropertyChanged only when the value actually changes, so
 * repeated events with the same value cause no UI update. When the processor raises
 * UnsubscribeAllEvents, all seven handlers are removed.
 */
using System;

using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models
{
    public class ViewerPermissions : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Kept so that the handlers attached in the constructor can be detached from the same
        /// instance.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private bool _EnableMenuItems;
        private bool _CanSupportRemotePrint;
        private bool _IsControlAvailable;
        private bool _CanSupportFileTransfer;
        private bool _IsAgentUp;
        private bool _CanSupportNativeVoiceOrVideoCall;
        #endregion

        #region Public Members
        /// <summary>
        /// Same pattern as every flag below: equal assignments are ignored, so setting false while
        /// the flag is already false raises no notification.
        /// </summary>
        public bool EnableMenuItems
        {
            get
            {
                return _EnableMenuItems;
            }
            set
            {
                if (_EnableMenuItems != value)
                {
                    _EnableMenuItems = value;
                    OnPropertyChanged("EnableMenuItems");
                }
            }
        }
        public bool CanSupportRemotePrint
        {
            get
            {
                return _CanSupportRemotePrint;
            }
            set
            {
                if (_CanSupportRemotePrint != value)
                {
                    _CanSupportRemotePrint = value;
                    OnPropertyChanged("CanSupportRemotePrint");
                }
            }
        }
        public bool IsControlAvailable
        {
            get
            {
                return _IsControlAvailable;
            }
            set
            {
                if (_IsControlAvailable != value)
                {
                    _IsControlAvailable = value;
                    OnPropertyChanged("IsControlAvailable");
                }
            }
        }
        public bool CanSupportFileTransfer
        {
            get
            {
                return _CanSupportFileTransfer;
            }
            set
            {
                if (_CanSupportFileTransfer != value)
                {
                    _CanSupportFileTransfer = value;
                    OnPropertyChanged("CanSupportFileTransfer");
                }
            }
        }
        public bool IsAgentUp
        {
            get
            {
                return _IsAgentUp;
            }
            set
            {
                if (_IsAgentUp != value)
                {
                    _IsAgentUp = value;
                    OnPropertyChanged("IsAgentUp");
                }
            }
        }
        public bool CanSupportNativeVoiceOrVideoCall
        {
            get
            {
                return _CanSupportNativeVoiceOrVideoCall;
            }
            set
            {
                if (_CanSupportNativeVoiceOrVideoCall != value)
                {
                    _CanSupportNativeVoiceOrVideoCall = value;
                    OnPropertyChanged("CanSupportNativeVoiceOrVideoCall");
                }
            }
        }

        #endregion
        /// <summary>
        /// Takes the processor whose events drive every flag; the flags are reset before any
        /// handler is attached.
        /// </summary>
        public ViewerPermissions(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                // The backing fields already default to false, so these assignments change nothing
                // and raise no PropertyChanged.
                EnableMenuItems = false;
                CanSupportRemotePrint = false;
                IsControlAvailable = false;
                IsAgentUp = false;
                CanSupportNativeVoiceOrVideoCall = false;
                CanSupportFileTransfer = false;

                // Each of these subscriptions has a matching removal in
                // RenderingEngineMsgsProcessor_UnsubscribeAllEvents, so adding a flag needs both.
                this.RenderingEngineMsgsProcessor.UpdateEnableMenuItems += RenderingEngineMsgsProcessor_UpdateEnableMenuItems;
                this.RenderingEngineMsgsProcessor.UpdateCanSupportRemotePrint += RenderingEngineMsgsProcessor_UpdateCanSupportRemotePrint;
                this.RenderingEngineMsgsProcessor.UpdateIsControlAvailable += RenderingEngineMsgsProcessor_UpdateIsControlAvailable;
                this.RenderingEngineMsgsProcessor.UpdateIsAgentUp += RenderingEngineMsgsProcessor_UpdateIsAgentUp;
                this.RenderingEngineMsgsProcessor.UpdateCanSupportNativeVoiceOrVideoCall += RenderingEngineMsgsProcessor_UpdateCanSupportNativeVoiceOrVideoCall;
                this.RenderingEngineMsgsProcessor.UpdateCanSupportFileTransfer += RenderingEngineMsgsProcessor_UpdateCanSupportFileTransfer;
                // Subscribing to UnsubscribeAllEvents lets the processor trigger detachment; this
                // class has no other teardown method.
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                Logger.Info("Viewer permissions initialized successfully");
            }
            catch (Exception ex)
            {
                // Here a failure goes to the crash handler with a relaunch request, unlike the
                // SessionDetails and ViewerUIStates constructors, which only log.
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Copies the event value into the property; any exception during the assignment is sent to
        /// the crash handler with a relaunch request.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateEnableMenuItems(object sender, bool EnableMenuItems)
        {
            try
            {
                this.EnableMenuItems = EnableMenuItems;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Remote print support is overwritten by each event and is not combined with any other
        /// state.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateCanSupportRemotePrint(object sender, bool CanSupportRemotePrint)
        {
            try
            {
                this.CanSupportRemotePrint = CanSupportRemotePrint;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateIsControlAvailable(object sender, bool IsControlAvailable)
        {
            try
            {
                this.IsControlAvailable = IsControlAvailable;
                // Tests the event value and logs on every event, including one that repeats the
                // current value and so raises no PropertyChanged.
                if (IsControlAvailable)
                {
                    Logger.Info("Control given");
                }
                else
                {
                    Logger.Info("Control revoked");
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Agent status is stored as received; nothing here reacts to it beyond the change
        /// notification.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateIsAgentUp(object sender, bool IsAgentUp)
        {
            try
            {
                this.IsAgentUp = IsAgentUp;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The call capability flag is likewise a direct copy of the latest event value.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateCanSupportNativeVoiceOrVideoCall(object sender, bool CanSupportNativeVoiceOrVideoCall)
        {
            try
            {
                this.CanSupportNativeVoiceOrVideoCall = CanSupportNativeVoiceOrVideoCall;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// File transfer works the same way: the last event received decides the flag.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateCanSupportFileTransfer(object sender, bool CanSupportFileTransfer)
        {
            try
            {
                this.CanSupportFileTransfer = CanSupportFileTransfer;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Also removes itself, so a second UnsubscribeAllEvents event no longer reaches this
        /// object.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UpdateEnableMenuItems -= RenderingEngineMsgsProcessor_UpdateEnableMenuItems;
                RenderingEngineMsgsProcessor.UpdateCanSupportRemotePrint -= RenderingEngineMsgsProcessor_UpdateCanSupportRemotePrint;
                RenderingEngineMsgsProcessor.UpdateIsControlAvailable -= RenderingEngineMsgsProcessor_UpdateIsControlAvailable;
                RenderingEngineMsgsProcessor.UpdateIsAgentUp -= RenderingEngineMsgsProcessor_UpdateIsAgentUp;
                RenderingEngineMsgsProcessor.UpdateCanSupportNativeVoiceOrVideoCall -= RenderingEngineMsgsProcessor_UpdateCanSupportNativeVoiceOrVideoCall;
                RenderingEngineMsgsProcessor.UpdateCanSupportFileTransfer -= RenderingEngineMsgsProcessor_UpdateCanSupportFileTransfer;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                // Only logged with stack trace and message; no relaunch is requested for a failed
                // detachment.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads the backing field directly, so it always equals the IsControlAvailable getter,
        /// which returns the same field.
        /// </summary>
        public bool CheckIfControlAvailable()
        {
            try
            {
                return _IsControlAvailable;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                    CrashHandlingArgument.RelaunchNewUI, ex);
            }
            return false;
        }
    }
}
