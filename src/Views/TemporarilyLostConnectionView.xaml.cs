/*
 * Runs a three-minute countdown, shown as minutes and seconds, while the view is on screen. When
 * it reaches zero, it swaps the countdown and wait box for a text block and an end-session button.
 * Loaded builds and starts a one-second DispatcherTimer, each Tick takes off one second and
 * refreshes the text, and Unloaded stops the timer. Every failure is sent to the crash handler
 * with a request to relaunch the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Views
{
    /// <summary>
    /// Interaction logic for TemporarilyLostConnectionView.xaml
    /// </summary>
    public partial class TemporarilyLostConnectionView : UserControl
    {
        /// <summary>
        /// Kept so that a later Loaded or Unloaded can stop the running timer; it stays null until
        /// the first Loaded.
        /// </summary>
        private DispatcherTimer DispatcherTimer { get; set; }

        /// <summary>
        /// Reset to three minutes on every Loaded and lowered by one second on each tick.
        /// </summary>
        private TimeSpan TimeRemaining { get; set; }

        public TemporarilyLostConnectionView()
        {
            try
            {
                InitializeComponent();

                Loaded += TemporarilyLostConnectionView_Loaded;
                // A view taken off the screen stops counting; Loaded starts the countdown again.
                Unloaded += (Sender, Args) => DispatcherTimer?.Stop();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void TemporarilyLostConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeDispatcherTimer();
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
                // Resetting here means a view that is loaded again starts over from 03:00 rather
                // than resuming.
                TimeRemaining = TimeSpan.FromMinutes(3);
                UpdateTimerDisplay();

                // A timer from an earlier Loaded is stopped, so only one counts down.
                DispatcherTimer?.Stop();
                DispatcherTimer = new DispatcherTimer();
                DispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                DispatcherTimer.Tick += DispatcherTimer_Tick;
                DispatcherTimer.Start();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Starting from 03:00, the value reaches zero after 180 ticks, and "00:00" is
                // shown before the check below ends the countdown.
                TimeRemaining = TimeRemaining.Subtract(TimeSpan.FromSeconds(1));
                UpdateTimerDisplay();

                // Check if the timer has reached zero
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

        private void UpdateTimerDisplay()
        {
            try
            {
                // The format gives two-digit minutes and seconds, so 180 seconds shows as "03:00"
                // and 59 seconds as "00:59". The colon is escaped because custom TimeSpan formats
                // require it.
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
                // Stopping first keeps further ticks from pushing the time below zero and calling
                // this method again.
                DispatcherTimer.Stop();

                // Hidden keeps the space these controls took, so the layout does not shift as
                // Collapsed would make it.
                Timer.Visibility = Visibility.Hidden;
                WaitBox.Visibility = Visibility.Hidden;

                LongerThanExpectedTextBlock.Visibility = Visibility.Visible;
                EndSessionButton.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
