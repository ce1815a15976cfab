using System;
using System.Windows;
using System.Windows.Controls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels;

namespace ViewerUI.Views {
    /// <summary>
    /// Interaction logic for ElevateToAdminModeStatusView.xaml
    /// </summary>
    public partial class ElevateToAdminModeStatusView : UserControl {
        #region Private Properties

        /// <summary>
        /// ElevateToAdminModeStatus view model
        /// </summary>
        ElevateToAdminModeStatusViewModel ElevateToAdminModeStatusViewModel { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The view model is read in Loaded rather than here, because DataContext is normally not
        /// yet set while the constructor runs.
        /// </summary>
        public ElevateToAdminModeStatusView() {
            try {
                InitializeComponent();
                Loaded += ElevateToAdminModeStatusView_Loaded;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Execution which needs to be done after ElevateToAdminModeStatusView Loads
        /// </summary>
        /// <param name="sender">Source Control</param>
        /// <param name="e">Event arguments</param>
        private void ElevateToAdminModeStatusView_Loaded(object sender, RoutedEventArgs e) {
            // No null check is done here. If DataContext is not an
            // ElevateToAdminModeStatusViewModel, the first subscription throws and the crash
            // handler relaunches the UI.
            try {
                ElevateToAdminModeStatusViewModel = DataContext as ElevateToAdminModeStatusViewModel;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceConfirmSuccess += RenderingEngineMsgsProcessor_ServiceConfirmSuccess;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceConfirmFailure += RenderingEngineMsgsProcessor_ServiceConfirmFailure;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceAgentInstallationSuccess += RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceAgentInstallationFailure += RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for ServiceConfirmSuccess
        /// </summary>
        private void RenderingEngineMsgsProcessor_ServiceConfirmSuccess() {
            // Once the confirm step succeeds, the spinner is swapped for the static icon and the
            // installation step's image is switched to the in-progress drawing.
            try {
                ServiceConfirmStatusRotationIcon.Visibility = Visibility.Hidden;
                ServiceConfirmStatusIcon.Visibility = Visibility.Visible;
                ServiceAgentInstallationStatusRotationIcon.Source = Application.Current.Resources["ProcessInProgressStatusDrawingImage"] as System.Windows.Media.DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for ServiceConfirmFailure
        /// </summary>
        private void RenderingEngineMsgsProcessor_ServiceConfirmFailure() {
            // On failure the same static icon is shown, with its Source replaced by the failure
            // drawing. The installation step is left untouched.
            try {
                ServiceConfirmStatusRotationIcon.Visibility = Visibility.Hidden;
                ServiceConfirmStatusIcon.Visibility = Visibility.Visible;
                ServiceConfirmStatusIcon.Source = Application.Current.Resources["FailureNotificationDrawingImage"] as System.Windows.Media.DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for ServiceAgentInstallationSuccess
        /// </summary>
        public void RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess() {
            // This handler is public, unlike the others, but it follows the same rule: hide the
            // spinner and show the static icon.
            try {
                ServiceAgentInstallationStatusRotationIcon.Visibility = Visibility.Hidden;
                ServiceAgentInstallationStatusIcon.Visibility = Visibility.Visible;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for ServiceAgentInstallationFailure
        /// </summary>
        private void RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure() {
            // The failure path shows the static icon with the failure drawing in place of its
            // default image.
            try {
                ServiceAgentInstallationStatusRotationIcon.Visibility = Visibility.Hidden;
                ServiceAgentInstallationStatusIcon.Visibility = Visibility.Visible;
                ServiceAgentInstallationStatusIcon.Source = Application.Current.Resources["FailureNotificationDrawingImage"] as System.Windows.Media.DrawingImage;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event Handler for Unsubscribing all events
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents() {
            // Every handler attached in Loaded is detached here, including this one, so the
            // processor no longer keeps this view alive.
            try {
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceConfirmSuccess -= RenderingEngineMsgsProcessor_ServiceConfirmSuccess;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceConfirmFailure -= RenderingEngineMsgsProcessor_ServiceConfirmFailure;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceAgentInstallationSuccess -= RenderingEngineMsgsProcessor_ServiceAgentInstallationSuccess;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.ServiceAgentInstallationFailure -= RenderingEngineMsgsProcessor_ServiceAgentInstallationFailure;
                ElevateToAdminModeStatusViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex) {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Event for GifLoop to be active always
        /// </summary>
        /// <param name="sender">The Media Elements Spinner</param>
        /// <param name="e">Event arguments</param>
        private void GifLoop(object sender, RoutedEventArgs e) {
            (sender as MediaElement).Position = new TimeSpan(0, 0, 1);
            (sender as MediaElement).Play();
        }

        #endregion
    }
}
