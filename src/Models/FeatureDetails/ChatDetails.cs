/*
 * Keeps two bound chat flags. CanIShowThisFeature is taken unchanged from the licence manager's
 * UpdateCanIShowChat event. IsChatEnabled is taken from the processor's UpdateIsChatEnabled event.
 * Both start false, so the view shows nothing until the events arrive. No agent-type check applies
 * here. The processor's UnsubscribeAllEvents handler removes all three subscriptions, including
 * itself. Errors there are logged as fatal, while errors elsewhere go to the crash handler with
 * RelaunchNewUI.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class ChatDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseDetails.LicenseManager LicenseManager { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// False by field default until the licence manager first reports. The setter notifies only
        /// when the value changes.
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
        private bool _IsChatEnabled;
        /// <summary>
        /// Separate from visibility: this tracks whether chat is currently enabled, as the
        /// processor reports it.
        /// </summary>
        public bool IsChatEnabled
        {
            get => _IsChatEnabled;
            set
            {
                if (_IsChatEnabled != value)
                {
                    _IsChatEnabled = value;
                    OnPropertyChanged(nameof(IsChatEnabled));
                }
            }
        }
        public ChatDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseDetails.LicenseManager LicenseManager)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                // Matches the field default, so no notification fires at construction.
                IsChatEnabled = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UpdateIsChatEnabled += RenderingEngineMsgsProcessor_UpdateIsChatEnabled;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                // The stored LicenseManager reference is needed later to remove this subscription
                // during teardown.
                this.LicenseManager.UpdateCanIShowChat += LicenseManager_UpdateCanIShowChat;

                Logger.Info("Chat details initialized successfully");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The sender is ignored; the reported value is copied unchanged into the bound property.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateIsChatEnabled(object sender, bool IsChatEnabled)
        {
            try
            {
                this.IsChatEnabled = IsChatEnabled;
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
                RenderingEngineMsgsProcessor.UpdateIsChatEnabled -= RenderingEngineMsgsProcessor_UpdateIsChatEnabled;
                // Removing this handler inside its own raise is allowed. The delegate already
                // being invoked is immutable and is not affected.
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                LicenseManager.UpdateCanIShowChat -= LicenseManager_UpdateCanIShowChat;
            }
            catch (Exception ex)
            {
                // Teardown failures are only logged, whereas the other handlers hand failures to
                // the crash handler.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}", "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }
        /// <summary>
        /// The licence value is passed through with no further condition, unlike the blacken-screen
        /// and power-option models.
        /// </summary>
        private void LicenseManager_UpdateCanIShowChat(object sender, bool CanIShowThisFeature)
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
