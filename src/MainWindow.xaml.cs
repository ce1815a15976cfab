using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using ViewerUI.ViewModels;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI
{
    /// <summary>
    /// The viewer's window: it shows the current view model, tells the main view model of every
    /// resize, move, state change, display change and close, and runs the session duration.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_SIZING = 0x0214;
        private const int WM_EXITSIZEMOVE = 0x0232;

        private readonly DispatcherTimer SessionDurationTimer;
        private DateTime SharingStartedTime;
        private bool IsSizing;

        private MainViewModel MainViewModel { get; set; }

        public MainWindow()
        {
            try
            {
                InitializeComponent();
                SessionDurationTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
                SessionDurationTimer.Tick += SessionDurationTimer_Tick;
                DataContextChanged += MainWindow_DataContextChanged;
                SourceInitialized += MainWindow_SourceInitialized;
                LocationChanged += MainWindow_LocationChanged;
                StateChanged += MainWindow_StateChanged;
                Closing += MainWindow_Closing;
                Closed += MainWindow_Closed;
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                MainViewModel = DataContext as MainViewModel;
                if (MainViewModel != null)
                {
                    MainViewModel.StartSessionDurationTimer += MainViewModel_StartSessionDurationTimer;
                    MainViewModel.StopSessionDurationTimer += MainViewModel_StopSessionDurationTimer;
                    MainViewModel.PopulateSessionSummaryDetailsEvent += MainViewModel_PopulateSessionSummaryDetailsEvent;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// A resize starts at the first WM_SIZING of a size-move loop and ends with the loop, so
        /// moving the window alone starts none.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WM_SIZING && !IsSizing)
                {
                    IsSizing = true;
                    _ = MainViewModel?.HandleAppSizeChangedStartedEvent();
                }
                else if (msg == WM_EXITSIZEMOVE && IsSizing)
                {
                    IsSizing = false;
                    _ = MainViewModel?.HandleAppSizeChangedEndedEvent();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return IntPtr.Zero;
        }

        private async void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (MainViewModel != null)
                    await MainViewModel.HandleAppLocationChangedEvent();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private async void MainWindow_StateChanged(object sender, EventArgs e)
        {
            try
            {
                if (MainViewModel != null)
                    await MainViewModel.HandleAppStateChangedEvent(WindowState);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private async void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                if (MainViewModel != null)
                    await MainViewModel.HandleSystemDisplaySettingsChangedEvent();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// The close waits while the main view model asks the technician to confirm the end of
        /// the session.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = MainViewModel != null && MainViewModel.HandleCloseViewerUI();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                SessionDurationTimer.Stop();
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        /// <summary>
        /// The remote system's details are asked for until the engine has sent them.
        /// </summary>
        private void RemoteSystemDetails_ToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {
            try
            {
                MainViewModel?.MenuItemsCommandsHelper.GetDeviceDetails.Execute(this);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void MainViewModel_StartSessionDurationTimer(object sender, DateTime SharingStartedTime)
        {
            try
            {
                this.SharingStartedTime = SharingStartedTime;
                SessionDurationTimer.Start();
                ShowSessionDuration();
                MainViewModel.IfSessionDurationTimerStarted(true, SharingStartedTime);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void SessionDurationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ShowSessionDuration();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// The duration shown when the timer stops is the one the session summary gets.
        /// </summary>
        private void MainViewModel_StopSessionDurationTimer()
        {
            try
            {
                if (SessionDurationTimer.IsEnabled)
                {
                    SessionDurationTimer.Stop();
                    ShowSessionDuration();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void MainViewModel_PopulateSessionSummaryDetailsEvent()
        {
            try
            {
                MainViewModel.PopulateSessionSummaryDetails(SessionDurationText.Text);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void ShowSessionDuration()
        {
            TimeSpan SessionDuration = DateTime.Now - SharingStartedTime;
            SessionDurationText.Text = string.Format("{0:00}:{1:mm\\:ss}", Math.Floor(SessionDuration.TotalHours), SessionDuration);
        }
    }
}
