/*
 * Decides whether remote print is offered by combining the licence manager's remote-print value
 * with agent support. A Mac or Linux agent connection marks the agent unsupported and hides the
 * feature. Later licence updates are ANDed with that flag, so they cannot bring the feature back.
 * UnsubscribeAllEvents detaches the platform, licence and teardown handlers.
 */
using System;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class RemotePrintDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseManager LicenseManager { get; set; }

        private bool _CanIShowThisFeature;
        // False once the agent is known not to support the feature; the licence cannot show it then.
        private bool IsSupportedByAgent { get; set; } = true;

        /// <summary>
        /// False until the licence manager sends a value.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        public RemotePrintDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // Both platform events lead to the same result, so the order of these two
                // subscriptions does not matter.
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowRemotePrint += LicenseManager_UpdateCanIShowRemotePrint;

                Logger.Info("Remote print details initialized successfully");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                // Setting IsSupportedByAgent makes the change last; clearing only
                // CanIShowThisFeature would let the next licence true show the feature again.
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowRemotePrint -= LicenseManager_UpdateCanIShowRemotePrint;
            }
            catch (Exception e)
            {
                // Teardown failures are only logged; the crash handler is not called.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void LicenseManager_UpdateCanIShowRemotePrint(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // Example: with no platform event yet, a licence true gives true && true = true.
                // After LinuxAgentConnected, the same true gives true && false = false.
                this.CanIShowThisFeature = CanIShowThisFeature && IsSupportedByAgent;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
