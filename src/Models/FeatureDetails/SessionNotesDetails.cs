/*
 * Keeps a bindable flag saying whether Session Notes can be shown, set from the licence manager's
 * UpdateCanIShowSessionNotes event. Until the first licence update arrives, the flag is false. The
 * rendering-engine processor's UnsubscribeAllEvents event removes both handlers, which ends
 * licence tracking for this instance, and errors in any step go to the crash handler with
 * RelaunchNewUI.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class SessionNotesDetails : ViewModelBase
    {
        #region Constructor
        public SessionNotesDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                   LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                // Both references must be stored here, before subscribing, because the detach
                // handler later uses them.
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSessionNotes += LicenseManager_UpdateCanIShowSessionNotes;
                Logger.Info("Session Notes Details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region RenderingEngineMsgsProcessor Event Handlers
        /// <summary>
        /// Detaching from UnsubscribeAllEvents inside its own handler is allowed, and the
        /// invocation already running is unaffected.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowSessionNotes -= LicenseManager_UpdateCanIShowSessionNotes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion RenderingEngineMsgsProcessor Event Handlers

        #region LicenseManager Event Handlers
        private void LicenseManager_UpdateCanIShowSessionNotes(object sender,
                                                               bool CanIShowThisFeature)
        {
            try
            {
                // A licence value of false after an earlier true hides the feature again, because
                // the value is copied directly.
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
        /// Starts false, so nothing is shown before the licence manager reports.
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
                // Only a change of value calls OnPropertyChanged, so repeated identical licence
                // updates notify once.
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
