/*
 * Keeps a bindable flag, CanIShowThisFeature, that combines the licence manager's power-option
 * updates with whether the connected agent supports the feature. The constructor hooks two
 * agent-connected events, the processor's UnsubscribeAllEvents event and the licence
 * UpdateCanIShowPowerOptions event. A Mac or Linux connection clears the flag and marks the agent
 * unsupported. Licence updates are ANDed with that mark, so the feature ends up hidden whichever
 * of the two signals comes first. The unsubscribe signal detaches all four handlers.
 */
#region Namespace
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;
using Models = ViewerUI.Models;
#endregion


namespace ViewerUI.Models.FeatureDetails
{
    public class SafeModeRebootDetails : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Starts false, so the feature stays hidden until a licence update of true arrives while
        /// the agent is still marked supported.
        /// </summary>
        private bool _CanIShowThisFeature;
        // False once the agent is known not to support the feature; the licence cannot show it then.
        private bool IsSupportedByAgent { get; set; } = true;
        private Models.LicenseDetails.LicenseManager LicenseManager { get; set; }
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set
            {
                // Skipping equal values keeps a second agent-connected event or a repeated licence
                // value from raising another notification.
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Any exception, for example from a null argument, is logged as fatal and the crash
        /// handler is called with RelaunchNewUI. Subscriptions made before the failing line stay
        /// attached.
        /// </summary>
        public SafeModeRebootDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, Models.LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;


                //Subscribing to the processor events
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowPowerOptions += LicenseManager_UpdateCanIShowPowerOptions;

                Logger.Instance.LogMessage("Safe mode reboot details initialized successfully");
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Trace: a licence update of true sets the flag true, then a Mac connection sets it false.
        /// Nothing in this class sets IsSupportedByAgent back to true, so later licence updates
        /// cannot show the feature again.
        /// </summary>
        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                //Safe Mode action is not applicable to MAC
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        /// <summary>
        /// Clears the mark as well as the flag, since clearing only the flag would let the next
        /// licence update of true show the feature again.
        /// </summary>
        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                //Safe Mode action is not applicable to Linux
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        /// <summary>
        /// Removes all four handlers this object added, so no later agent or licence event changes
        /// the flag.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                //Unsubscribing events
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowPowerOptions -= LicenseManager_UpdateCanIShowPowerOptions;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, a failure here is only logged, and the crash handler
                // is not called.
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
            }
        }
        /// <summary>
        /// Example: a licence value of false gives false whatever the agent; a licence value of
        /// true gives true only while IsSupportedByAgent is still true.
        /// </summary>
        private void LicenseManager_UpdateCanIShowPowerOptions(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // A licence update of true that arrives after a Mac or Linux agent connected
                // leaves the option hidden.
                this.CanIShowThisFeature = CanIShowThisFeature && IsSupportedByAgent;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        #endregion
    }
}
