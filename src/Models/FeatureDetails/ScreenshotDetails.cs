/*
 * Exposes one screenshot visibility flag copied from the licence manager's updates. The rendering
 * engine processor is used only as the signal to detach.
 */
using System;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class ScreenshotDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseManager LicenseManager { get; set; }

        private bool _CanIShowThisFeature;

        /// <summary>
        /// False until the first licence update arrives; no agent-platform check applies to this
        /// feature.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        public ScreenshotDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager)
        {
            try
            {
                // Stored before subscribing so that the teardown handler can detach from the same
                // licence manager.
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowScreenshot += LicenseManager_UpdateCanIShowScreenshot;
                Logger.Info("Screenshot Details initialized successfully");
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
                // Detaches itself first and then the licence handler; after this the flag keeps
                // its last value.
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowScreenshot -= LicenseManager_UpdateCanIShowScreenshot;
            }
            catch (Exception e)
            {
                // Unlike the teardown in the other feature classes, a failure here goes to the
                // crash handler instead of only the log.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void LicenseManager_UpdateCanIShowScreenshot(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // The setter skips equal values, so repeated identical licence updates raise no
                // change notification.
                this.CanIShowThisFeature = CanIShowThisFeature;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

    }
}
