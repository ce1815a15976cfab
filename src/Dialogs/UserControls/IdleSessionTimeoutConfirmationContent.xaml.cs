/*
 * Runs a countdown inside an idle-session warning dialog and raises CloseDialog when the dialog
 * should close. The constructor stores the keep-session command, subscribes to its
 * CloseIdleSessionTimeoutDialog event, and starts a one-second DispatcherTimer from 89 seconds.
 * Each tick lowers TimeRemaining and redraws the mm:ss text. There are three ways to close: the
 * command's event, the countdown reaching zero, or an outside KillDialog call. Each one unhooks
 * the tick handler, stops the timer, unsubscribes from the command and then raises CloseDialog.
 * Errors go to the crash handler with the relaunch-UI argument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    public partial class IdleSessionTimeoutConfirmationContent : UserControl
    {
        #region Delegates and events
        /// <summary>
        /// Raised only after the timer has been stopped and the command subscription removed, so no
        /// further ticks reach this control once a subscriber reacts.
        /// </summary>
        public event Action CloseDialog;
        #endregion

        #region PrivateProperties
        private DispatcherTimer DispatcherTimer { get; set; }
        private TimeSpan TimeRemaining { get; set; }
        #endregion

        #region Properties
        public CommandBase KeepSessionIdleSessionTimeout { get; set; }
        #endregion

        #region Initialization
        public IdleSessionTimeoutConfirmationContent(CommandBase KeepSessionIdleSessionTimeout)
        {
            try
            {
                InitializeComponent();

                // The subscription below casts to KeepSessionIdleSessionTimeoutCommand. If the
                // command is any other CommandBase type, the as-cast yields null, the subscription
                // throws, and the catch runs.
                this.KeepSessionIdleSessionTimeout = KeepSessionIdleSessionTimeout;
                (KeepSessionIdleSessionTimeout as KeepSessionIdleSessionTimeoutCommand).CloseIdleSessionTimeoutDialog += IdleSessionTimeoutConfirmation_CloseIdleSessionTimeoutDialog;

                InitializeDispatcherTimer();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void IdleSessionTimeoutConfirmation_CloseIdleSessionTimeoutDialog()
        {
            try
            {
                DispatcherTimer.Tick -= DispatcherTimer_Tick;
                DispatcherTimer.Stop();
                (KeepSessionIdleSessionTimeout as KeepSessionIdleSessionTimeoutCommand).CloseIdleSessionTimeoutDialog -= IdleSessionTimeoutConfirmation_CloseIdleSessionTimeoutDialog;
                CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void InitializeDispatcherTimer()
        {
            try
            {
                // Starts at 89 seconds, shown as 01:29. After 89 one-second ticks the value
                // reaches zero, so the user sees 01:29 down to 00:00 before the dialog closes.
                TimeRemaining = TimeSpan.FromSeconds(89);
                // Drawn once before the timer starts, so the starting value is visible without
                // waiting a second for the first tick.
                UpdateTimerDisplay();

                DispatcherTimer = new DispatcherTimer();
                DispatcherTimer.Interval = TimeSpan.FromSeconds(1);

                DispatcherTimer.Tick += DispatcherTimer_Tick;
                DispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion

        #region Event Handlers
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The order is subtract, then redraw, then test, so the last tick displays 00:00
                // before closing. Testing with <= rather than == also ends the countdown if the
                // value ever drops below zero.
                TimeRemaining = TimeRemaining.Subtract(TimeSpan.FromSeconds(1));
                UpdateTimerDisplay();

                if (TimeRemaining.TotalSeconds <= 0)
                {
                    HandleTimerRanOut();
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion

        #region HelperMethods
        private void UpdateTimerDisplay()
        {
            try
            {
                // The backslash makes the colon a literal, and only minutes and seconds are shown;
                // for example, 65 seconds renders as 01:05.
                Timer.Text = TimeRemaining.ToString(@"mm\:ss");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void HandleTimerRanOut()
        {
            try
            {
                // The tick handler is removed and the timer stopped before CloseDialog fires, so a
                // later tick cannot run this method a second time.
                DispatcherTimer.Tick -= DispatcherTimer_Tick;
                DispatcherTimer.Stop();
                (KeepSessionIdleSessionTimeout as KeepSessionIdleSessionTimeoutCommand).CloseIdleSessionTimeoutDialog -= IdleSessionTimeoutConfirmation_CloseIdleSessionTimeoutDialog;
                CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        } 
        #endregion

        #region PublicHelperMethods
        /// <summary>
        /// Lets the owner close the dialog from outside. It logs the action, then releases the
        /// timer and the command subscription in the same order as the other two close paths.
        /// </summary>
        public void KillDialog()
        {
            try
            {
                Logger.Info("Idle session timeout dialog killed");
                DispatcherTimer.Tick -= DispatcherTimer_Tick;
                DispatcherTimer.Stop();
                (KeepSessionIdleSessionTimeout as KeepSessionIdleSessionTimeoutCommand).CloseIdleSessionTimeoutDialog -= IdleSessionTimeoutConfirmation_CloseIdleSessionTimeoutDialog;
                CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        } 

        #endregion
    }
}
