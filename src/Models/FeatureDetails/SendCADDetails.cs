/*
 * Decides whether the Send Ctrl+Alt+Del feature is offered by combining licence updates from the
 * licence manager with the agent type reported by the rendering-engine processor. A Mac or Linux
 * connection clears both the agent-support flag and the visible flag, and each licence update then
 * ANDs its value with the support flag. So for Mac and Linux the order of events does not matter:
 * licence true then Mac connect gives false, and Mac connect then licence true also gives false. A
 * processor UnsubscribeAllEvents event detaches all four handlers.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class SendCADDetails : ViewModelBase
    {
        #region Constructor
        public SendCADDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                              LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                // Both collaborators are stored before any subscription, because the unsubscribe
                // handler reads them to detach.
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // Mac and Linux agents force the flag off, and a later licence update cannot
                // switch it back on.
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSendCtrlAltDelete += LicenseManager_UpdateCanIShowSendCtrlAltDelete;
                Logger.Info("Send Ctrl+Alt+Del details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region RenderingEngineMsgsProcessor Event Handlers
        /// <summary>
        /// Also clears the visible flag right away, because a licence update that arrived earlier
        /// may already have set it to true.
        /// </summary>
        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Has the same effect as a Mac connection; the two events are handled identically.
        /// </summary>
        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion RenderingEngineMsgsProcessor Event Handlers

        #region RenderingEngineMsgsProcessor UnsubscribeAllEvents
        /// <summary>
        /// Detaches the processor and licence handlers in one pass. A failure here is only logged,
        /// whereas the other handlers send failures to the crash handler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSendCtrlAltDelete -= LicenseManager_UpdateCanIShowSendCtrlAltDelete;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion RenderingEngineMsgsProcessor UnsubscribeAllEvents

        #region LicenseManager Event Handlers
        /// <summary>
        /// Copies the licence decision unless a Mac or Linux agent turned the flag off earlier.
        /// </summary>
        private void LicenseManager_UpdateCanIShowSendCtrlAltDelete(object sender,
                                                                    bool CanIShowThisFeature)
        {
            try
            {
                // Example: with no Mac or Linux event seen, a licence value of true gives true and
                // false gives false; after either event, both give false.
                this.CanIShowThisFeature = CanIShowThisFeature && IsSupportedByAgent;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion LicenseManager Event Handlers

        #region Properties
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }

        /// <summary>
        /// Starts false, so the feature stays hidden until a licence update arrives with true.
        /// </summary>
        private bool _CanIShowThisFeature;
        // False once the agent is known not to support the feature; the licence cannot show it then.
        private bool IsSupportedByAgent { get; set; } = true;
        public bool CanIShowThisFeature
        {
            get
            {
                return _CanIShowThisFeature;
            }
            set
            {
                // Only a real change calls OnPropertyChanged, so a Mac event on an already hidden
                // feature notifies nothing.
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }
        #endregion Properties
    }
}
