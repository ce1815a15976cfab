/*
 * Keeps the viewer's image quality state as bindable flags that follow events from the rendering
 * engine message processor. The constructor stores the processor and subscribes one handler to
 * each quality, agent-platform, permission and teardown event. Each quality handler marks one of
 * five levels (100, 75, 50, 25, auto) active and clears the other four. A Mac or Linux agent
 * connection turns auto support off. When the processor raises UnsubscribeAllEvents, all these
 * handlers are detached, including that one, and the flags then keep their last values.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    /// <summary>
    /// Every public flag setter compares before assigning, so writing the current value again makes
    /// no OnPropertyChanged call and bindings see only real changes.
    /// </summary>
    public class ImageQualityDetails : ViewModelBase
    {
        /// <summary>
        /// Kept after construction so that UnsubscribeAllEvents detaches from the same instance the
        /// constructor subscribed to.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        private bool _IsImageQualityAutoSupported;

        /// <summary>
        /// Starts true, and only the Mac and Linux connection handlers change it, both to false, so
        /// once cleared it stays false for the life of this object.
        /// </summary>
        public bool IsImageQualityAutoSupported
        {
            get { return _IsImageQualityAutoSupported; }
            set { if (_IsImageQualityAutoSupported != value) { _IsImageQualityAutoSupported = value; OnPropertyChanged("IsImageQualityAutoSupported"); } }
        }

        private bool _AllowImageQualityAutoChange;

        /// <summary>
        /// Written only by the processor's UpdateAllowImageQualityAutoChange event; nothing in this
        /// class reads it.
        /// </summary>
        public bool AllowImageQualityAutoChange
        {
            get { return _AllowImageQualityAutoChange; }
            set { if (_AllowImageQualityAutoChange != value) { _AllowImageQualityAutoChange = value; OnPropertyChanged("AllowImageQualityAutoChange"); } }
        }

        private bool _IsImageQuality100Active;

        /// <summary>
        /// The five IsImageQuality...Active flags form a single choice: all five are false before
        /// the first quality event, and exactly one is true after any quality handler completes.
        /// </summary>
        public bool IsImageQuality100Active
        {
            get { return _IsImageQuality100Active; }
            set { if (_IsImageQuality100Active != value) { _IsImageQuality100Active = value; OnPropertyChanged("IsImageQuality100Active"); } }
        }

        private bool _IsImageQuality75Active;

        public bool IsImageQuality75Active
        {
            get { return _IsImageQuality75Active; }
            set { if (_IsImageQuality75Active != value) { _IsImageQuality75Active = value; OnPropertyChanged("IsImageQuality75Active"); } }
        }

        private bool _IsImageQuality50Active;

        public bool IsImageQuality50Active
        {
            get { return _IsImageQuality50Active; }
            set { if (_IsImageQuality50Active != value) { _IsImageQuality50Active = value; OnPropertyChanged("IsImageQuality50Active"); } }
        }

        private bool _IsImageQuality25Active;

        public bool IsImageQuality25Active
        {
            get { return _IsImageQuality25Active; }
            set { if (_IsImageQuality25Active != value) { _IsImageQuality25Active = value; OnPropertyChanged("IsImageQuality25Active"); } }
        }

        private bool _IsImageQualityAutoActive;

        public bool IsImageQualityAutoActive
        {
            get { return _IsImageQualityAutoActive; }
            set { if (_IsImageQualityAutoActive != value) { _IsImageQualityAutoActive = value; OnPropertyChanged("IsImageQualityAutoActive"); } }
        }

        public ImageQualityDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // Stored before subscribing; if the argument is null, the first += below throws
                // and the catch hands the exception to the crash handler with nothing subscribed.
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                // The backing fields already default to false, so of these seven assignments only
                // this first one changes a value and calls OnPropertyChanged.
                IsImageQualityAutoSupported = true;
                AllowImageQualityAutoChange = false;
                IsImageQuality100Active = false;
                IsImageQuality75Active = false;
                IsImageQuality50Active = false;
                IsImageQuality25Active = false;
                IsImageQualityAutoActive = false;

                // Both platform events have the same effect in this class: each clears auto
                // support.
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;

                // The processor passes no level value; which event fires tells the handler which
                // level to mark active.
                this.RenderingEngineMsgsProcessor.ImageQuality100 += RenderingEngineMsgsProcessor_ImageQuality100;
                this.RenderingEngineMsgsProcessor.ImageQuality75 += RenderingEngineMsgsProcessor_ImageQuality75;
                this.RenderingEngineMsgsProcessor.ImageQuality50 += RenderingEngineMsgsProcessor_ImageQuality50;
                this.RenderingEngineMsgsProcessor.ImageQuality25 += RenderingEngineMsgsProcessor_ImageQuality25;
                this.RenderingEngineMsgsProcessor.ImageQualityAuto += RenderingEngineMsgsProcessor_ImageQualityAuto;
                this.RenderingEngineMsgsProcessor.UpdateAllowImageQualityAutoChange +=
                                                                                RenderingEngineMsgsProcessor_UpdateAllowImageQualityAutoChange;
                // Subscribing to this event lets the processor trigger teardown; the handler it
                // calls also removes itself.
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                Logger.Info("Image quality details initialized successfully");
            }
            catch (Exception e)
            {
                // Any failure during setup, including a null processor, ends here instead of
                // reaching the caller.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                // Only hides auto support and leaves the active level as it is, so
                // IsImageQualityAutoActive can stay true from an earlier auto event.
                IsImageQualityAutoSupported = false;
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
                IsImageQualityAutoSupported = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ImageQualityAuto()
        {
            try
            {
                // Clears the four fixed levels before setting auto, so no listener sees two flags
                // true while this handler runs.
                IsImageQuality100Active = false;
                IsImageQuality75Active = false;
                IsImageQuality50Active = false;
                IsImageQuality25Active = false;
                IsImageQualityAutoActive = true;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ImageQuality25()
        {
            try
            {
                IsImageQuality100Active = false;
                IsImageQuality75Active = false;
                IsImageQuality50Active = false;
                // Each setter can notify as soon as it runs; here 25 becomes true before auto is
                // cleared on the next line.
                IsImageQuality25Active = true;
                IsImageQualityAutoActive = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ImageQuality50()
        {
            try
            {
                IsImageQuality100Active = false;
                IsImageQuality75Active = false;
                IsImageQuality50Active = true;
                IsImageQuality25Active = false;
                IsImageQualityAutoActive = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ImageQuality75()
        {
            try
            {
                IsImageQuality100Active = false;
                IsImageQuality75Active = true;
                IsImageQuality50Active = false;
                IsImageQuality25Active = false;
                IsImageQualityAutoActive = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_ImageQuality100()
        {
            try
            {
                // 100 becomes true before the other levels are cleared, so a listener notified on
                // this change can still read the previous level as true until the following lines
                // run.
                IsImageQuality100Active = true;
                IsImageQuality75Active = false;
                IsImageQuality50Active = false;
                IsImageQuality25Active = false;
                IsImageQualityAutoActive = false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateAllowImageQualityAutoChange(object sender, bool AllowImageQualityAutoChange)
        {
            try
            {
                // The parameter has the same name as the property, so this. is required; without
                // it the value would go to the parameter and the property would never change.
                // Example: after an earlier true, an event carrying false sets the property to
                // false and notifies once.
                this.AllowImageQualityAutoChange = AllowImageQualityAutoChange;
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
                // Each -= matches a += in the constructor. A subscription left in place would keep
                // this object reachable from the processor and would keep updating it.
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;

                RenderingEngineMsgsProcessor.ImageQuality100 -= RenderingEngineMsgsProcessor_ImageQuality100;
                RenderingEngineMsgsProcessor.ImageQuality75 -= RenderingEngineMsgsProcessor_ImageQuality75;
                RenderingEngineMsgsProcessor.ImageQuality50 -= RenderingEngineMsgsProcessor_ImageQuality50;
                RenderingEngineMsgsProcessor.ImageQuality25 -= RenderingEngineMsgsProcessor_ImageQuality25;
                RenderingEngineMsgsProcessor.ImageQualityAuto -= RenderingEngineMsgsProcessor_ImageQualityAuto;
                RenderingEngineMsgsProcessor.UpdateAllowImageQualityAutoChange -=
                                                                            RenderingEngineMsgsProcessor_UpdateAllowImageQualityAutoChange;
                // Because this handler removes itself, a second UnsubscribeAllEvents raise does
                // not reach this object.
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception e)
            {
                // Unlike the other handlers, a failure here is only logged with its stack trace
                // and message; the crash handler is not called.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }
    }
}
