/*
 * Shows a three-minute countdown and a link to end the session. On Loaded the view takes its view
 * model from DataContext and starts a one-second DispatcherTimer. Each tick takes a second off
 * TimeRemaining and rewrites the Timer text. At zero the timer is stopped and the countdown grid
 * is swapped for the longer-than-expected message. Unloaded stops the timer, and a later Loaded
 * restarts the count from three minutes. The end-session link brings forward an open end-session
 * confirmation dialog if one exists, and otherwise opens a new one wired to the view model's
 * EndSession.
 */
namespace ViewerUI.Views
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using ViewerUI.Dialogs;
    using ViewerUI.Services.CrashHandler;
    using ViewerUI.Services.Logging;
    using ViewerUI.ViewModels;

    /// <summary>
    /// Interaction logic for ScreenSharingBlockedDueToAdminLevelActionView.xaml
    /// </summary>
    public partial class ScreenSharingBlockedDueToAdminLevelActionView : UserControl
    {
        /// <summary>
        /// Set from DataContext on each Loaded, and null when DataContext is some other type, since
        /// it is assigned with an as cast.
        /// </summary>
        private ScreenSharingBlockedDueToAdminLevelActionViewModel ScreenSharingBlockedDueToAdminLevelActionViewModel { get; set; }
        private DispatcherTimer DispatcherTimer { get; set; }
        /// <summary>
        /// Time left in the countdown, which starts at 3:00 and drops by one second per tick.
        /// </summary>
        private TimeSpan TimeRemaining { get; set; }

        public ScreenSharingBlockedDueToAdminLevelActionView()
        {
            try
            {
                this.InitializeComponent();
                this.Loaded += this.ScreenSharingBlockedDueToAdminLevelActionView_Loaded;
                // A view taken off the screen stops counting; Loaded starts the countdown again.
                this.Unloaded += (Sender, Args) => this.DispatcherTimer?.Stop();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ScreenSharingBlockedDueToAdminLevelActionView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ScreenSharingBlockedDueToAdminLevelActionViewModel = this.DataContext as ScreenSharingBlockedDueToAdminLevelActionViewModel;

                this.InitializeDispatcherTimer();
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
                // Because this is reset here, every Loaded starts the display at 03:00, which is
                // shown a second before the first tick.
                this.TimeRemaining = TimeSpan.FromMinutes(3);
                this.UpdateTimerDisplay();

                // A timer from an earlier Loaded is stopped, so only one counts down.
                this.DispatcherTimer?.Stop();
                this.DispatcherTimer = new DispatcherTimer();
                this.DispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                this.DispatcherTimer.Tick += this.DispatcherTimer_Tick;
                this.DispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // For example, 3:00 becomes 2:59 on the first tick, and after 180 ticks it reaches
                // zero, shows 00:00 and takes the run-out branch.
                this.TimeRemaining = this.TimeRemaining.Subtract(TimeSpan.FromSeconds(1));
                this.UpdateTimerDisplay();

                if (this.TimeRemaining.TotalSeconds <= 0)
                {
                    this.HandleTimerRanOut();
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
                // The colon is escaped because TimeSpan custom formats need literal characters
                // escaped, and hours are not shown, which a count of three minutes never needs.
                this.Timer.Text = this.TimeRemaining.ToString(@"mm\:ss");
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
                // Unhooking and stopping ends the ticks, so TimeRemaining does not go below zero
                // and the panels are not toggled again.
                this.DispatcherTimer.Tick -= this.DispatcherTimer_Tick;
                this.DispatcherTimer.Stop();
                this.TimerGrid.Visibility = Visibility.Collapsed;
                this.LongerThanExpectedTextBlock.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void EndSessionHyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a dialog of type EndSession is reused, other AreYouSure windows are passed
                // over, and if none matches a new one is opened.
                if (Application.Current.Windows.OfType<AreYouSure>().Any())
                {
                    foreach (var AreYouSureWindow in Application.Current.Windows.OfType<AreYouSure>())
                    {
                        if (AreYouSureWindow.AreYouSureDialogType == AreYouSureDialogType.EndSession)
                        {
                            AreYouSureWindow.Activate();
                            return;
                        }
                    }
                }

                // EndSession is passed to the dialog as a delegate.
                var v = new AreYouSure(AreYouSureDialogType.EndSession, this.ScreenSharingBlockedDueToAdminLevelActionViewModel.EndSession)
                {
                    /* We need to explicitly set the owner's window, otherwise,
                      - Ask for control dialog focus is blocked on click due to 'WS_EX_TOPMOST' style is being applied to the view
                    */
                    Owner = Application.Current.MainWindow
                };

                // Show opens the dialog without blocking, so this handler returns at once.
                v.Show();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ContactSupportHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The click only writes an error-level log entry.
            Logger.Error("Contact Support Hyperlink Clicked.");
        }
    }
}
