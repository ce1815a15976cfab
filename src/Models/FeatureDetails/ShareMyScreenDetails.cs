/*
 * Tracks whether Share My Screen may be shown. The flag is visible from construction and then
 * takes whatever value each licence update from UpdateCanIShowShareMyScreen carries. The
 * rendering-engine processor's UnsubscribeAllEvents event removes both subscriptions, after which
 * licence changes are no longer followed.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class ShareMyScreenDetails : ViewModelBase
    {
        #region Constructor
        public ShareMyScreenDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                    LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                // Unlike the other licence-driven flags, this one starts true. Because the backing
                // field defaults to false, this assignment does call OnPropertyChanged during
                // construction.
                CanIShowThisFeature = true;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // Subscribing to UnsubscribeAllEvents means a processor-wide teardown also removes
                // the licence subscription added on the next line.
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowShareMyScreen += LicenseManager_UpdateCanIShowShareMyScreen;
                Logger.Info("Share my screen details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region RenderingEngineMsgsProcessor Event Handlers
        /// <summary>
        /// Detach errors are only logged here, whereas construction and licence-update errors go to
        /// the crash handler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowShareMyScreen -= LicenseManager_UpdateCanIShowShareMyScreen;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion RenderingEngineMsgsProcessor Event Handlers

        #region LicenseManager Event Handlers
        private void LicenseManager_UpdateCanIShowShareMyScreen(object sender,
                                                                bool CanIShowThisFeature)
        {
            try
            {
                // A licence value of false hides the feature, and a later true shows it again,
                // because the value is copied as is.
                this.CanIShowThisFeature = CanIShowThisFeature;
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

        private bool _CanIShowThisFeature;
        public bool CanIShowThisFeature
        {
            get
            {
                return _CanIShowThisFeature;
            }
            set
            {
                // Only a real change calls OnPropertyChanged, so a first licence update of true
                // notifies nothing, since the flag already starts true.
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
