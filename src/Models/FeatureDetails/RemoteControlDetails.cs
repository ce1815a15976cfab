/*
 * Exposes one visibility flag that copies every remote-control value the licence manager sends.
 * The rendering engine processor is used only to learn when to detach.
 */
using System;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    /// <summary>
    /// Holds only the visibility flag for remote control; it follows the licence.
    /// </summary>
    public class RemoteControlDetails : ViewModelBase
    {
        /// <summary>
        /// Held only so that UnsubscribeAllEvents can be detached later.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseManager LicenseManager { get; set; }

        private bool _CanIShowThisFeature;

        /// <summary>
        /// The constructor never sets this, so it stays false until the first licence update.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        public RemoteControlDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager)
        {
            try
            {
                // If either argument is null, the matching += throws and the crash handler
                // receives the exception; with a null processor, the licence handler is never
                // attached.
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowRemoteControl += LicenseManager_UpdateCanIShowRemoteControl;

                Logger.Info("Remote Control Details initialized successfully");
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
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // After this, licence updates no longer reach the object and the flag keeps its
                // last value.
                LicenseManager.UpdateCanIShowRemoteControl -= LicenseManager_UpdateCanIShowRemoteControl;
            }
            catch (Exception ex)
            {
                // Logged with the handler name as a second argument; teardown failures do not go
                // to the crash handler.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}", "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }

        private void LicenseManager_UpdateCanIShowRemoteControl(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // No agent-support check is made here, unlike in remote input and remote print;
                // the licence value is copied as it arrives.
                this.CanIShowThisFeature = CanIShowThisFeature;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
