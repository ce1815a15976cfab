/*
 * Tracks the window state that decides whether the viewer may show pop-ups. CanShowPopUps is
 * derived: a change to IsViewerForeground or IsViewerNotMinimized recomputes it, and it is true
 * only when both are true. Those two setters raise no PropertyChanged of their own. The
 * RenderingEngineMsgsProcessor can also set CanShowPopUps directly through an event, and the last
 * write stands until the next recomputation.
 */
using System;

using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models
{
    public class ViewerUIStates : ViewModelBase
    {
        #region Private Members
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        /// <summary>
        /// These backing fields start false, so the constructor's true assignments below do trigger
        /// recomputation.
        /// </summary>
        private bool _IsViewerNotMinimized;
        private bool _IsViewerForeground;
        private bool _CanShowPopUps;
        private bool _FullScreenModeActive;
        #endregion

        #region Public Members
        public bool IsViewerNotMinimized
        {
            get
            {
                return _IsViewerNotMinimized;
            }
            set
            {
                if (_IsViewerNotMinimized != value)
                {
                    _IsViewerNotMinimized = value;
                    CheckIfWeCanShowPopUps();
                }
            }
        }

        public bool IsViewerForeground
        {
            get
            {
                return _IsViewerForeground;
            }
            set
            {
                if (_IsViewerForeground != value)
                {
                    _IsViewerForeground = value;
                    CheckIfWeCanShowPopUps();
                }
            }
        }

        public bool CanShowPopUps
        {
            get
            {
                return _CanShowPopUps;
            }
            set
            {
                if (_CanShowPopUps != value)
                {
                    _CanShowPopUps = value;
                    OnPropertyChanged("CanShowPopUps");
                }
            }
        }

        public bool FullScreenModeActive
        {
            get
            {
                return _FullScreenModeActive;
            }
            set
            {
                if (_FullScreenModeActive != value)
                {
                    _FullScreenModeActive = value;
                    OnPropertyChanged("FullScreenModeActive");
                }
            }
        }

        /// <summary>
        /// Plain flag with no notification; it is set false at construction and not read anywhere
        /// else in this class.
        /// </summary>
        public bool IsSearchBoxFocused { get; set; }
        #endregion
        public ViewerUIStates(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                this.RenderingEngineMsgsProcessor.UpdateCanShowPopUps += RenderingEngineMsgsProcessor_UpdateCanShowPopUps;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                // Order matters. Setting IsViewerNotMinimized first recomputes while foreground is
                // still false, which leaves CanShowPopUps false. Setting IsViewerForeground then
                // makes both true and raises the CanShowPopUps change, so the explicit true
                // assignment after it changes nothing.
                IsViewerNotMinimized = true;
                IsViewerForeground = true;
                CanShowPopUps = true;
                FullScreenModeActive = false;
                IsSearchBoxFocused = false;

                Logger.Info("Viewer UI states initialized successfully");
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// Called only from the two setters above, and only when their value actually changed.
        /// </summary>
        private void CheckIfWeCanShowPopUps()
        {
            try
            {
                // For example, foreground true but minimized (IsViewerNotMinimized false) gives
                // false; both true gives true.
                if (IsViewerForeground && IsViewerNotMinimized)
                {
                    CanShowPopUps = true;
                }
                else
                {
                    CanShowPopUps = false;
                }
            }
            catch (Exception ex)
            {
                // Uses a null-conditional call, so if no crash handler instance exists the
                // exception is dropped.
                CrashHandler.Instance?.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateCanShowPopUps(object sender, bool CanShowPopUps)
        {
            try
            {
                // Overrides the derived value; the next change to foreground or minimized state
                // recomputes it and discards this value.
                this.CanShowPopUps = CanShowPopUps;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                // Removes both handlers attached in the constructor, including this one.
                RenderingEngineMsgsProcessor.UpdateCanShowPopUps -= RenderingEngineMsgsProcessor_UpdateCanShowPopUps;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
    }
}
