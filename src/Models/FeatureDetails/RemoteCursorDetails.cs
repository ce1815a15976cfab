/*
 * Holds whether the remote cursor is hidden, as a bindable flag that only the rendering-engine
 * message processor changes. The constructor subscribes to two processor events: one pushes the
 * new flag value, and the other detaches both handlers, after which the object stops following the
 * processor. Exceptions in the constructor and in the update handler go to the crash handler with
 * RelaunchNewUI, while a failure while detaching is only logged.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models.FeatureDetails
{
    public class RemoteCursorDetails : ViewModelBase
    {
        #region Constructor
        public RemoteCursorDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // The backing field already defaults to false, so this assignment raises no change
                // notification and only states the starting value.
                IsHideRemoteCursorActive = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // If the processor argument is null, this line throws, and the catch hands the
                // exception to the crash handler with the object only half set up.
                this.RenderingEngineMsgsProcessor.UpdateIsHideRemoteCursorActive += RenderingEngineMsgsProcessor_UpdateIsHideRemoteCursorActive;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                Logger.Info("Remote cursor details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion Constructor

        #region RenderingEngineProcessor Event Handlers
        private void RenderingEngineMsgsProcessor_UpdateIsHideRemoteCursorActive(object sender,
                                                                                 bool IsHideRemoteCursorActive)
        {
            try
            {
                this.IsHideRemoteCursorActive = IsHideRemoteCursorActive;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Removing this handler from UnsubscribeAllEvents while that event is being raised is
        /// allowed, because the running invocation uses the delegate list as it was when raised.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UpdateIsHideRemoteCursorActive -= RenderingEngineMsgsProcessor_UpdateIsHideRemoteCursorActive;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
        #endregion RenderingEngineProcessor Event Handlers

        #region Properties
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        private bool _IsHideRemoteCursorActive;
        public bool IsHideRemoteCursorActive
        {
            get
            {
                return _IsHideRemoteCursorActive;
            }
            set
            {
                // Equal values are ignored, so pushing the same flag twice calls OnPropertyChanged
                // once.
                if (_IsHideRemoteCursorActive != value)
                {
                    _IsHideRemoteCursorActive = value;
                    OnPropertyChanged(nameof(IsHideRemoteCursorActive));
                }
            }
        }
        #endregion Properties
    }
}
