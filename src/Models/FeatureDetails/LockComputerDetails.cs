/*
 * Keeps a bindable flag, CanIShowThisFeature, in step with power-option updates from the licence
 * manager. The constructor hooks the licence UpdateCanIShowPowerOptions event and the processor's
 * UnsubscribeAllEvents event. Each licence update copies its bool into the flag, and the
 * unsubscribe signal detaches both handlers. The constructor and both handlers log any exception
 * as fatal and call the crash handler with RelaunchNewUI.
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
    public class LockComputerDetails : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Starts false, so the feature stays hidden until a licence update sets it to true.
        /// </summary>
        private bool _CanIShowThisFeature;
        private Models.LicenseDetails.LicenseManager LicenseManager { get; set; }
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set
            {
                // The equality check means a repeated update with the same value, for example true
                // while already true, raises no change notification.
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
        /// Both arguments are kept so the handlers can later be removed from the same instances
        /// they were added to.
        /// </summary>
        public LockComputerDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, Models.LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;


                //Subscribing to the processor events
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // This runs after the processor subscription, so if it throws (for example on a
                // null licence manager), the UnsubscribeAllEvents handler is already attached when
                // the crash handler runs.
                this.LicenseManager.UpdateCanIShowPowerOptions += LicenseManager_UpdateCanIShowPowerOptions;

                Logger.Instance.LogMessage("Lock Computer Details initialized successfully");
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }
        #endregion

        #region Event Handlers
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                //Unsubscribing events
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // After this the flag keeps its last value, because no further licence updates
                // reach this object.
                LicenseManager.UpdateCanIShowPowerOptions -= LicenseManager_UpdateCanIShowPowerOptions;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Fatal Error: " + ex.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }
        private void LicenseManager_UpdateCanIShowPowerOptions(object sender, bool CanIShowThisFeature)
        {
            try
            {
                this.CanIShowThisFeature = CanIShowThisFeature;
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
