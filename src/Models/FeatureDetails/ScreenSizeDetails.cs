/*
 * Tracks which of two display modes, fit to screen or actual size, the rendering engine processor
 * last reported. Both flags start false. Each mode event sets its own flag and clears the other.
 * UnsubscribeAllEvents detaches the three handlers, so later mode events no longer reach this
 * object.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class ScreenSizeDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        private bool _IsFitToScreenActive;

        /// <summary>
        /// Paired with IsActualSizeActive: both are false until the first mode event, and after any
        /// mode handler completes exactly one is true.
        /// </summary>
        public bool IsFitToScreenActive
        {
            get { return _IsFitToScreenActive; }
            set { if (_IsFitToScreenActive != value) { _IsFitToScreenActive = value; OnPropertyChanged("IsFitToScreenActive"); } }
        }

        private bool _IsActualSizeActive;

        public bool IsActualSizeActive
        {
            get { return _IsActualSizeActive; }
            set { if (_IsActualSizeActive != value) { _IsActualSizeActive = value; OnPropertyChanged("IsActualSizeActive"); } }
        }

        public ScreenSizeDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                // These have no effect on a new object; they record the starting state, with
                // neither mode active.
                IsFitToScreenActive = false;
                IsActualSizeActive = false;

                this.RenderingEngineMsgsProcessor.FitToScreen += RenderingEngineMsgsProcessor_FitToScreen;
                this.RenderingEngineMsgsProcessor.ActualSize += RenderingEngineMsgsProcessor_ActualSize;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                Logger.Info("Screen size details initialized successfully");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_FitToScreen()
        {
            try
            {
                // Sets its own flag before clearing the other, so when switching from actual size
                // a listener reacting to this change can briefly see both flags true.
                IsFitToScreenActive = true;
                IsActualSizeActive = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ActualSize()
        {
            try
            {
                // The order is reversed here: fit to screen is cleared first, so the two flags are
                // never true together in this handler.
                IsFitToScreenActive = false;
                IsActualSizeActive = true;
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
                RenderingEngineMsgsProcessor.FitToScreen -= RenderingEngineMsgsProcessor_FitToScreen;
                RenderingEngineMsgsProcessor.ActualSize -= RenderingEngineMsgsProcessor_ActualSize;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception e)
            {
                // Teardown failures are only logged; the crash handler is not called.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }
    }
}
