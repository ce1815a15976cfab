/*
 * Decides whether Setup Unattended Access is offered, using licence updates combined with two
 * session conditions read from SessionDetails. The flag starts false, and the licence handler can
 * only raise it to true; no path shown lowers it again. The processor's UnsubscribeAllEvents event
 * detaches the licence handler and itself.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class SetupUnattendedAccessDetails : ViewModelBase
    {
        #region Constructor
        public SetupUnattendedAccessDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor,
                                            SessionDetails SessionDetails,
                                            LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                // All three references are stored before subscribing, because the licence handler
                // reads SessionDetails and the detach handler uses the other two.
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.SessionDetails = SessionDetails;
                this.LicenseManager = LicenseManager;
                // The backing field already defaults to false, so this assignment raises no
                // notification.
                CanIShowThisFeature = false;
                this.LicenseManager.UpdateCanIShowSetupUnattendedAccess += LicenseManager_UpdateCanIShowSetupUnattendedAccess;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                Logger.Info("Setup Unattended details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region Event Handlers
        private void LicenseManager_UpdateCanIShowSetupUnattendedAccess(object sender,
                                                                        bool CanIShowThisFeature)
        {
            try
            {
                // SessionDetails is read when each licence update arrives, not at construction.
                // Example: licence true, a non-URS session and the demo option off give true,
                // while licence true with the demo option on leaves the flag as it was. A licence
                // value of false never clears an earlier true.
                if (CanIShowThisFeature && !SessionDetails.IsSessionURS && !SessionDetails.IsDemoOptionEnabled)
                    this.CanIShowThisFeature = true;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Event Handlers

        #region ViewModel ForceRenderEvents
        /// <summary>
        /// A failure while detaching is only logged, whereas failures in the constructor and the
        /// licence handler go to the crash handler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                this.LicenseManager.UpdateCanIShowSetupUnattendedAccess -= LicenseManager_UpdateCanIShowSetupUnattendedAccess;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion ViewModel ForceRenderEvents

        #region Properties
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private SessionDetails SessionDetails { get; set; }

        private bool _CanIShowThisFeature;
        public bool CanIShowThisFeature
        {
            get
            {
                return _CanIShowThisFeature;
            }
            set
            {
                // Only a change calls OnPropertyChanged, so repeated true licence updates notify
                // once.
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
