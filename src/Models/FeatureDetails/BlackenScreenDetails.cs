/*
 * Holds two bound flags for the blacken-screen feature: whether it may be shown, and whether it is
 * currently active. The active flag comes straight from the processor's
 * UpdateIsBlackenScreenActive event. Visibility combines the licence manager's
 * UpdateCanIShowBlackenScreen value with IsSupportedByAgent. The not-supported and Linux-agent
 * events clear IsSupportedByAgent, and no code sets it back. UnsubscribeAllEvents detaches all
 * five subscriptions, including the licence manager's. Its own errors are only logged as fatal,
 * while errors elsewhere go to the crash handler.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class BlackenScreenDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        // False once the agent is known not to support the feature; the licence cannot show it then.
        private bool IsSupportedByAgent { get; set; } = true;
        /// <summary>
        /// Starts false through the field default, so the feature stays hidden until the first
        /// licence update arrives.
        /// </summary>
        public bool CanIShowThisFeature { get => _CanIShowThisFeature; 
                                          set 
                                          {
                                            // Compares before assigning, so setting the same value
                                            // twice raises no change notification.
                                            if(_CanIShowThisFeature != value)
                                            {
                                                _CanIShowThisFeature = value;
                                                OnPropertyChanged(nameof(CanIShowThisFeature));
                                            }
                                          }
                                        }
        private bool _IsBlackenScreenActive;
        /// <summary>
        /// Reflects whether blackening is currently on, as last reported by the processor. It is
        /// independent of whether the feature is shown.
        /// </summary>
        public bool IsBlackenScreenActive { get => _IsBlackenScreenActive;
                                       set
                                        {
                                            if(_IsBlackenScreenActive != value)
                                            {
                                                _IsBlackenScreenActive = value;
                                                OnPropertyChanged(nameof(IsBlackenScreenActive));
                                            }
                                        }
        }
        public BlackenScreenDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                // Equals the field default, so this assignment raises no notification.
                IsBlackenScreenActive = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UpdateIsBlackenScreenActive += RenderingEngineMsgsProcessor_UpdateIsBlackenScreenActive;
                this.RenderingEngineMsgsProcessor.BlackenScreenNotSupported += RenderingEngineMsgsProcessor_BlackenScreenNotSupported;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // The licence subscription is the only one on LicenseManager. The unsubscribe
                // handler reads the stored reference to remove it, so LicenseManager must be
                // assigned first.
                this.LicenseManager.UpdateCanIShowBlackenScreen += LicenseManager_UpdateCanIShowBlackenScreen;

                Logger.Info("Blacken screen details initialized successfully");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        

        /// <summary>
        /// The sender is ignored; the processor's reported state is copied directly into the bound
        /// property.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateIsBlackenScreenActive(object sender, bool IsBlackenScreenActive)
        {
            try
            {
                this.IsBlackenScreenActive = IsBlackenScreenActive;
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Hides the feature, and a later licence update cannot show it again.
        /// </summary>
        private void RenderingEngineMsgsProcessor_BlackenScreenNotSupported()
        {
            try
            {
                Logger.Info("BlackenScreen Not Supported", "RenderingEngineMsgsProcessor_BlackenScreenNotSupported");
                // The flag is cleared before hiding, so both steps happen together.
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                // A Linux agent has the same lasting effect as the not-supported message.
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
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
                RenderingEngineMsgsProcessor.UpdateIsBlackenScreenActive -= RenderingEngineMsgsProcessor_UpdateIsBlackenScreenActive;
                RenderingEngineMsgsProcessor.BlackenScreenNotSupported -= RenderingEngineMsgsProcessor_BlackenScreenNotSupported;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // Removing the licence handler here is what ends licence-driven updates after
                // teardown.
                LicenseManager.UpdateCanIShowBlackenScreen -= LicenseManager_UpdateCanIShowBlackenScreen;
            }
            catch(Exception ex)
            {
                // Failures are only logged here, whereas the other handlers hand failures to the
                // crash handler.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}", "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }
        /// <summary>
        /// Takes the licence value unless a Linux or not-supported hide came earlier.
        /// </summary>
        private void LicenseManager_UpdateCanIShowBlackenScreen(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // Example: licence true with IsSupportedByAgent true gives true. Licence true
                // after a Linux or not-supported event gives false. Licence false gives false in
                // every case.
                this.CanIShowThisFeature = CanIShowThisFeature && IsSupportedByAgent;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
