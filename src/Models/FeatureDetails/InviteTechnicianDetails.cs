/*
 * Exposes whether the invite-technician feature may be shown. The flag mirrors each
 * UpdateCanIShowInviteTechnician value from the licence manager, with no agent or session
 * condition. It starts false until the first licence update. The processor's UnsubscribeAllEvents
 * handler removes itself and the licence subscription. Failures during that teardown are only
 * logged as fatal, while other failures go to the crash handler with RelaunchNewUI.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class InviteTechnicianDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// The setter compares first, so only real changes reach the view.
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
        public InviteTechnicianDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // This subscription holds the only link to the licence manager, and teardown
                // removes it.
                this.LicenseManager.UpdateCanIShowInviteTechnician += LicenseManager_UpdateCanIShowInviteTechnician;

                Logger.Info("Invite Technician Details initialized successfully");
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
                LicenseManager.UpdateCanIShowInviteTechnician -= LicenseManager_UpdateCanIShowInviteTechnician;
            }
            catch (Exception ex)
            {
                // Teardown errors are logged instead of relaunching, unlike the constructor and
                // licence handler.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}", "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }

        /// <summary>
        /// The licence value is copied unchanged; the sender is ignored.
        /// </summary>
        private void LicenseManager_UpdateCanIShowInviteTechnician(object sender, bool CanIShowThisFeature)
        {
            try
            {
                this.CanIShowThisFeature = CanIShowThisFeature;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
