/*
 * Tracks whether Send Clipboard Keystrokes may be shown by mirroring the boolean the licence
 * manager pushes through UpdateCanIShowSendClipboardKeystrokes. The visible flag starts false and
 * changes only when a licence update arrives. When the rendering-engine processor raises
 * UnsubscribeAllEvents, both subscriptions are dropped, and later licence updates no longer reach
 * this object.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class SendClipboardKeystrokesDetails : ViewModelBase
    {
        #region Constructor
        public SendClipboardKeystrokesDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                              LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                // The licence manager is stored before the subscriptions, because the unsubscribe
                // handler reads both stored references to detach.
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSendClipboardKeystrokes += LicenseManager_UpdateCanIShowSendClipboardKeystrokes;
                Logger.Info("Send Clipboard Keystrokes Details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region RenderingEngineMsgsProcessor Event Handlers
        /// <summary>
        /// Unlike the Send Ctrl+Alt+Del, screen-sharing and unattended-access classes, this class
        /// passes a detach failure to the crash handler rather than only logging it.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSendClipboardKeystrokes -= LicenseManager_UpdateCanIShowSendClipboardKeystrokes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion RenderingEngineMsgsProcessor Event Handlers

        #region LicenseManager Event Handlers
        private void LicenseManager_UpdateCanIShowSendClipboardKeystrokes(object sender,
                                                                          bool CanIShowThisFeature)
        {
            try
            {
                // The licence value is copied with no further condition, so the last update
                // received decides visibility.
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

        /// <summary>
        /// Defaults to false, so the feature is hidden from construction until a licence update
        /// says otherwise.
        /// </summary>
        private bool _CanIShowThisFeature;
        public bool CanIShowThisFeature
        {
            get
            {
                return _CanIShowThisFeature;
            }
            set
            {
                // Repeated identical licence values are ignored here, so OnPropertyChanged runs
                // only on an actual change.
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
