/*
 * Exposes three bound flags for power options. CanIShowThisFeature is copied from the licence
 * manager's UpdateCanIShowPowerOptions event. IsWindowsAgent starts true and is cleared by the
 * processor's Mac or Linux agent events. IsWindowsFeature is true only when the licence allows the
 * feature and the agent is still treated as Windows. IsWindowsFeature is recomputed only inside
 * the licence handler, so an agent event after the last licence update leaves it unchanged until
 * the next update. UnsubscribeAllEvents detaches all four subscriptions.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class PowerOptionDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// Follows the licence alone, so it can be true even for a Mac or Linux agent.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get => _CanIShowThisFeature;
            set
            {
                if(_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }
        private bool _IsWindowsAgent;
        /// <summary>
        /// Assumed true until an agent event says otherwise, and never set back to true afterwards.
        /// </summary>
        public bool IsWindowsAgent
        {
            get => _IsWindowsAgent;
            set
            {
                if (_IsWindowsAgent != value)
                {
                    _IsWindowsAgent = value;
                    OnPropertyChanged(nameof(IsWindowsAgent));
                }
            }
        }
        private bool _IsWindowsFeature;
        /// <summary>
        /// Combined flag for Windows-only options, derived from the licence value and
        /// IsWindowsAgent.
        /// </summary>
        public bool IsWindowsFeature
        {
            get => _IsWindowsFeature;
            set
            {
                if (_IsWindowsFeature != value)
                {
                    _IsWindowsFeature = value;
                    OnPropertyChanged(nameof(IsWindowsFeature));
                }
            }
        }
        public PowerOptionDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // Starting as Windows means a licence update that arrives before any agent event
                // gives IsWindowsFeature equal to the licence value.
                IsWindowsAgent = true;
                IsWindowsFeature = false;

                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowPowerOptions += LicenseManager_UpdateCanIShowPowerOptions;
                Logger.Info("Power Option details initialized successfully");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                // Only the agent flag changes here; IsWindowsFeature waits for the next licence
                // update.
                IsWindowsAgent = false;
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
                // Treated the same as a Mac agent: neither counts as Windows.
                IsWindowsAgent = false;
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
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // Removing the licence handler also freezes IsWindowsFeature at its last computed
                // value.
                LicenseManager.UpdateCanIShowPowerOptions -= LicenseManager_UpdateCanIShowPowerOptions;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void LicenseManager_UpdateCanIShowPowerOptions(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // The licence value is stored first, so visibility is updated even when the
                // Windows-only flag ends up false.
                this.CanIShowThisFeature = CanIShowThisFeature;
                // Example: licence true and IsWindowsAgent true gives true. Licence true after a
                // Mac event gives false. Licence false gives false regardless of the agent.
                if(CanIShowThisFeature && IsWindowsAgent)
                {
                    IsWindowsFeature = true;
                }
                else
                {
                    IsWindowsFeature = false;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
