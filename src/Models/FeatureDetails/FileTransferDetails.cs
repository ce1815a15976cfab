/*
 * Exposes whether file transfer may be shown. Each value from the licence manager's
 * UpdateCanIShowFileTransfer event is copied into a bound property that notifies only on change.
 * The property starts false until the first licence update, with no agent-type or session check.
 * The processor's UnsubscribeAllEvents handler detaches itself and the licence subscription. Any
 * exception in the constructor or a handler goes to the crash handler with RelaunchNewUI.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class FileTransferDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// False by field default, so the feature is hidden before any licence update.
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
        public FileTransferDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                // Subscribing to the teardown event is what later releases the licence-manager
                // subscription.
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.LicenseManager.UpdateCanIShowFileTransfer += LicenseManager_UpdateCanIShowFileTransfer;
                Logger.Info("File Transfer Details initialized successfully");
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
                // Removing this handler inside its own raise does not alter the delegate instance
                // already being invoked.
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowFileTransfer -= LicenseManager_UpdateCanIShowFileTransfer;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// The sender is ignored. A repeated value raises no change notification because of the
        /// setter's comparison.
        /// </summary>
        private void LicenseManager_UpdateCanIShowFileTransfer(object sender, bool CanIShowThisFeature)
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
