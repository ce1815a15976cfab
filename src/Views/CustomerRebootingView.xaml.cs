using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ViewerUI.Dialogs;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Views {
    /// <summary>
    /// Interaction logic for CustomerRebootingView.xaml
    /// </summary>
    public partial class CustomerRebootingView : UserControl {
        #region Private Members

        private const string ProcessNotInitiatedStatusDrawingImage = "ProcessNotInitiatedStatusDrawingImage";
        private const string ProcessInProgressStatusDrawingImage = "ProcessInProgressStatusDrawingImage";
        private const string SuccessNotificationDrawingImage = "SuccessNotificationDrawingImage";

        #endregion

        #region Private Properties

        /// <summary>
        /// Customer Rebooting View Model
        /// </summary>
        CustomerRebootingViewModel CustomerRebootingViewModel { get; set; }

        /// <summary>
        /// Dispatcher Timer
        /// </summary>
        private DispatcherTimer DispatcherTimer { get; set; }

        /// <summary>
        /// Customer Session Timer
        /// </summary>
        private TimeSpan TimeRemaining { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribing to Loaded rather than reading DataContext here matters because the view
        /// model is usually not assigned yet while the constructor runs.
        /// </summary>
        public CustomerRebootingView() {
            try {
                InitializeComponent();
                Loaded += CustomerRebootingView_Loaded;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        ///  Execution which needs to be done after CustomerRebootingView Loads
        /// </summary>
        /// <param name="sender">Source Control</param>
        /// <param name="e">RoutedEventArgs</param>
        private void CustomerRebootingView_Loaded(object sender, RoutedEventArgs e) {
            // Every status icon is reset on load so that only the first step shows as in progress
            // and the later three show as not started, whatever state the shared images were in
            // before.
            try {
                CustomerRebootingViewModel = DataContext as CustomerRebootingViewModel;
                RebootInitiatedIcon.Source = Application.Current.Resources[ProcessInProgressStatusDrawingImage] as DrawingImage;
                RebootUnderProcessIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
                RebootDoneAndReconnectingIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
                RebootReconnectedIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
                // With no CustomerRebootingViewModel in DataContext, the icons stay at their
                // initial state and only the countdown runs; the end-session link would then fail
                // on its null view model and go to the crash handler.
                if (CustomerRebootingViewModel != null) {
                    CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootInitiated += RenderingEngineMsgsProcessor_RebootInitiated;
                    CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootUnderProcess += RenderingEngineMsgsProcessor_RebootUnderProcess;
                    CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootDoneAndReconnecting += RenderingEngineMsgsProcessor_RebootDoneAndReconnecting;
                    CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootReconnected += RenderingEngineMsgsProcessor_RebootReconnected;
                    CustomerRebootingViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                }
                // The countdown starts on every Loaded, so a view that is unloaded and loaded
                // again replaces its timer and restarts at three minutes.
                InitializeDispatcherTimer();
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Reboot Initiated
        /// </summary>
        private void RenderingEngineMsgsProcessor_RebootInitiated() {
            // Each reboot handler sets all four icons at once instead of changing just one, so the
            // display is correct even when a step is skipped or arrives out of order.
            try {
                RebootInitiatedIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootUnderProcessIcon.Source = Application.Current.Resources[ProcessInProgressStatusDrawingImage] as DrawingImage;
                RebootDoneAndReconnectingIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
                RebootReconnectedIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Reboot Under process
        /// </summary>
        private void RenderingEngineMsgsProcessor_RebootUnderProcess() {
            try {
                RebootInitiatedIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootUnderProcessIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootDoneAndReconnectingIcon.Source = Application.Current.Resources[ProcessInProgressStatusDrawingImage] as DrawingImage;
                RebootReconnectedIcon.Source = Application.Current.Resources[ProcessNotInitiatedStatusDrawingImage] as DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Reboot Done and Reconnecting
        /// </summary>
        private void RenderingEngineMsgsProcessor_RebootDoneAndReconnecting() {
            try {
                RebootInitiatedIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootUnderProcessIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootDoneAndReconnectingIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootReconnectedIcon.Source = Application.Current.Resources[ProcessInProgressStatusDrawingImage] as DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Reboot Reconnected
        /// </summary>
        private void RenderingEngineMsgsProcessor_RebootReconnected() {
            // Reaching the reconnected state stops the countdown, so the "longer than expected"
            // notice can no longer appear once all four steps are marked done.
            try {
                RebootInitiatedIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootUnderProcessIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootDoneAndReconnectingIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                RebootReconnectedIcon.Source = Application.Current.Resources[SuccessNotificationDrawingImage] as DrawingImage;
                // The handler is detached before Stop so that this view's Tick handler can never
                // run again, even if the timer is later restarted elsewhere.
                DispatcherTimer.Tick -= DispatcherTimer_Tick;
                DispatcherTimer.Stop();
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Unsubscribing all Events
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents() {
            // Detaching here lets the message processor release this view; otherwise its handlers
            // would stay reachable and keep updating a view that is gone.
            try {
                CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootInitiated -= RenderingEngineMsgsProcessor_RebootInitiated;
                CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootUnderProcess -= RenderingEngineMsgsProcessor_RebootUnderProcess;
                CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootDoneAndReconnecting -= RenderingEngineMsgsProcessor_RebootDoneAndReconnecting;
                CustomerRebootingViewModel.RenderingEngineMsgsProcessor.RebootReconnected -= RenderingEngineMsgsProcessor_RebootReconnected;
                CustomerRebootingViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex) {
                // A failure here is only logged, unlike the other handlers, so a problem while
                // detaching never relaunches the UI.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}");
            }
        }

        /// <summary>
        /// Initializing the Dispatcher Timer
        /// </summary>
        private void InitializeDispatcherTimer() {
            // The first value is drawn before the timer starts, so "03:00" shows straight away
            // instead of a blank for the first second.
            try {
                // Set the timer duration to 3 minutes
                TimeRemaining = TimeSpan.FromMinutes(3);
                UpdateTimerDisplay();
                // A timer from an earlier Loaded is stopped, so only one counts down.
                DispatcherTimer?.Stop();
                DispatcherTimer = new DispatcherTimer();
                DispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                DispatcherTimer.Tick += DispatcherTimer_Tick;
                DispatcherTimer.Start();
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for DispatcherTimer_Tick
        /// </summary>
        /// <param name="sender">Source Control</param>
        /// <param name="e">EventArgs</param>
        private void DispatcherTimer_Tick(object sender, EventArgs e) {
            // Each tick subtracts exactly one second and does not measure real elapsed time, so a
            // late tick makes the display run slow. After 180 ticks the value reaches zero.
            try {
                TimeRemaining = TimeRemaining.Subtract(TimeSpan.FromSeconds(1));
                UpdateTimerDisplay();

                // The check uses "<= 0" rather than "== 0" so that a value that somehow goes past
                // zero still ends the countdown.
                if (TimeRemaining.TotalSeconds <= 0) {
                    HandleTimerRanOut();
                }
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Updates the timer value
        /// </summary>
        private void UpdateTimerDisplay() {
            try {
                // The "mm:ss" format shows minutes and seconds only. For example, 2 minutes 5
                // seconds is shown as "02:05".
                Timer.Text = TimeRemaining.ToString(@"mm\:ss");
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle when timer ran out
        /// </summary>
        private void HandleTimerRanOut() {
            // Stopping the timer before swapping the text ensures HandleTimerRanOut runs only once
            // and the remaining time never goes negative.
            try {
                DispatcherTimer.Tick -= DispatcherTimer_Tick;
                DispatcherTimer.Stop();
                TimerGrid.Visibility = Visibility.Hidden;
                LongerThanExpectedTextBlock.Visibility = Visibility.Visible;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// EndSessionHyperlink click event handler
        /// </summary>
        /// <param name="sender">Source Control</param>
        /// <param name="e">RoutedEventArgs</param>
        private void EndSessionHyperlink_Click(object sender, RoutedEventArgs e) {
            // Only one end-session confirmation is allowed at a time. An existing one is brought
            // to the front instead of opening a duplicate.
            try {
                #region Validate if dialog is already open

                // Any AreYouSure windows of other dialog types are ignored, so they do not block
                // this one.
                if (Application.Current.Windows.OfType<AreYouSure>().Any()) {
                    foreach (AreYouSure areYouSure in Application.Current.Windows.OfType<AreYouSure>()) {
                        if (areYouSure.AreYouSureDialogType == AreYouSureDialogType.EndSession) {
                            areYouSure.Activate();
                            return;
                        }
                    }
                }

                #endregion

                // Setting the main window as owner keeps the dialog above it and minimizes the two
                // together. Show is non-modal, so this handler returns straight away and
                // EndSession runs only if the user confirms.
                AreYouSure areYouSureDialog = new AreYouSure(AreYouSureDialogType.EndSession, CustomerRebootingViewModel.EndSession) {
                    Owner = Application.Current.MainWindow
                };
                areYouSureDialog.Show();
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        
        #endregion
    }
}
