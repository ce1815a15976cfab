/*
 * Tracks whether remote audio can be offered and whether it is currently on, using events from the
 * rendering engine processor. The feature starts visible and is hidden when a Mac or Linux agent
 * connects. The active flag mirrors each UpdateIsRemoteAudioActive value, and UnsubscribeAllEvents
 * detaches all four handlers.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class RemoteAudioDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        private bool _CanIShowThisFeature;

        /// <summary>
        /// Starts true, and only the two agent-platform handlers change it, both to false, so
        /// nothing in this class shows the feature again.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        private bool _IsRemoteAudioActive;

        public bool IsRemoteAudioActive
        {
            get { return _IsRemoteAudioActive; }
            set { if (_IsRemoteAudioActive != value) { _IsRemoteAudioActive = value; OnPropertyChanged("IsRemoteAudioActive"); } }
        }

        public RemoteAudioDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // Set before the processor is stored, so the feature reads as visible even if a
                // later step in this block throws.
                CanIShowThisFeature = true;

                // Already false by default, so this raises no notification.
                IsRemoteAudioActive = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.UpdateIsRemoteAudioActive += RenderingEngineMsgsProcessor_UpdateIsRemoteAudioActive;
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                Logger.Info("Remote audio details initialized successfully");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateIsRemoteAudioActive(object sender, bool IsRemoteAudioActive)
        {
            try
            {
                // The parameter hides the property, so this. is needed; because the setter skips
                // equal values, repeated true messages notify only once.
                this.IsRemoteAudioActive = IsRemoteAudioActive;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                // Leaves IsRemoteAudioActive unchanged, so it keeps whatever value the processor
                // last sent.
                CanIShowThisFeature = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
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
                RenderingEngineMsgsProcessor.UpdateIsRemoteAudioActive -= RenderingEngineMsgsProcessor_UpdateIsRemoteAudioActive;
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception e)
            {
                // Teardown errors are only logged here; the crash handler is not called.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }
    }
}
