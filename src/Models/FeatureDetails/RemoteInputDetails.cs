/*
 * Decides whether the disable-remote-input option is shown and tracks whether it is on. Visibility
 * is the licence manager's value ANDed with IsSupportedByAgent. The processor's
 * DisableRemoteInputNotSupported event clears that value, and nothing sets it back. The active
 * state mirrors UpdateIsDisableRemoteInputActive. UnsubscribeAllEvents detaches from both the
 * processor and the licence manager.
 */
using System;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class RemoteInputDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseManager LicenseManager { get; set; }

        private bool _CanIShowThisFeature;
        // False once the agent is known not to support the feature; the licence cannot show it then.
        private bool IsSupportedByAgent { get; set; } = true;

        /// <summary>
        /// Starts false and changes only through the licence handler or the not-supported handler.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        private bool _IsDisableRemoteInputActive;
        /// <summary>
        /// Independent of visibility: it follows the processor even while CanIShowThisFeature is
        /// false.
        /// </summary>
        public bool IsDisableRemoteInputActive
        {
            get { return _IsDisableRemoteInputActive; }
            set { if (_IsDisableRemoteInputActive != value) { _IsDisableRemoteInputActive = value; OnPropertyChanged("IsDisableRemoteInputActive"); } }
        }

        public RemoteInputDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                // Has no effect on a new object, since the field is already false.
                IsDisableRemoteInputActive = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UpdateIsDisableRemoteInputActive += RenderingEngineMsgsProcessor_UpdateIsDisableRemoteInputActive;
                this.RenderingEngineMsgsProcessor.DisableRemoteInputNotSupported += RenderingEngineMsgsProcessor_DisableRemoteInputNotSupported;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // If LicenseManager is null, this throws after the three processor handlers are
                // already attached.
                this.LicenseManager.UpdateCanIShowDisableInput += LicenseManager_UpdateCanIShowDisableInput;

                Logger.Info("Remote input details initialized successfully");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateIsDisableRemoteInputActive(object sender, bool IsDisableRemoteInputActive)
        {
            try
            {
                this.IsDisableRemoteInputActive = IsDisableRemoteInputActive;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
        /// <summary>
        /// Hides the option, and a later licence update with true cannot show it again.
        /// </summary>
        private void RenderingEngineMsgsProcessor_DisableRemoteInputNotSupported()
        {
            try
            {
                // Cleared first, so any licence update that arrives afterwards evaluates to false.
                IsSupportedByAgent = false;
                CanIShowThisFeature = false;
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
                RenderingEngineMsgsProcessor.UpdateIsDisableRemoteInputActive -= RenderingEngineMsgsProcessor_UpdateIsDisableRemoteInputActive;
                RenderingEngineMsgsProcessor.DisableRemoteInputNotSupported -= RenderingEngineMsgsProcessor_DisableRemoteInputNotSupported;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowDisableInput -= LicenseManager_UpdateCanIShowDisableInput;
            }
            catch (Exception e)
            {
                // Teardown failures are only logged; the crash handler is not called.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }

        private void LicenseManager_UpdateCanIShowDisableInput(object sender, bool CanIShowThisFeature)
        {
            try
            {
                // Example: a licence true with agent support gives true. After
                // DisableRemoteInputNotSupported, a licence true gives true && false = false, and
                // a licence false gives false in either case.
                this.CanIShowThisFeature = CanIShowThisFeature && IsSupportedByAgent;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
