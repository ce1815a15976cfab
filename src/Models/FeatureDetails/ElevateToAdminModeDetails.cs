/*
 * Decides whether elevate-to-admin mode may be shown. The licence manager's
 * UpdateCanIShowElevateToAdminMode value is passed through unless SessionDetails reports a URS
 * session, in which case the flag is forced to false. SessionDetails is read each time a licence
 * update arrives rather than cached, so the result follows the session state at that moment. The
 * only processor event used is UnsubscribeAllEvents, whose handler removes both subscriptions.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class ElevateToAdminModeDetails: ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor and read on every licence update.
        /// </summary>
        private readonly SessionDetails SessionDetails;
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// Stays false until the first licence update, because the constructor does not set it.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get => _CanIShowThisFeature;
            set
            {
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }
        public ElevateToAdminModeDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager, SessionDetails SessionDetails)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.SessionDetails = SessionDetails;

                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // The licence update is the only path that changes visibility, so the feature is
                // hidden until this event fires.
                this.LicenseManager.UpdateCanIShowElevateToAdminMode += LicenseManager_UpdateCanIShowElevateToAdminMode;
                Logger.Info("Elevate To Admin Mode Details initialized successfully");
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
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // Removing this handler stops the licence-driven updates after teardown.
                LicenseManager.UpdateCanIShowElevateToAdminMode -= LicenseManager_UpdateCanIShowElevateToAdminMode;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void LicenseManager_UpdateCanIShowElevateToAdminMode(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // Example: IsSessionURS true with licence true gives false. IsSessionURS false
                // with licence true gives true. A session that becomes URS later has no effect
                // until the next licence update.
                if (SessionDetails.IsSessionURS)
                {
                    this.CanIShowThisFeature = false;
                }
                else
                {
                    this.CanIShowThisFeature = CanIShowThisFeature;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
