/*
 * Switches the main WPF window between a borderless layout covering its current monitor and the
 * window the user had before. Execute casts its parameter to FullScreenCommands, and
 * ProcessFullScreenCommand dispatches to enter, exit, or re-apply full screen after a display
 * settings change. Enter and ensure save the window's size, position and state in private
 * properties that exit later reads back. ViewerUIStates.FullScreenModeActive is the shared flag
 * the three keep in step.
 */
using ViewerUI.Native;
using ViewerUI.Models;
using System.Threading.Tasks;
using System.Windows.Forms;
using ViewerUI.Services.Logging;
using System.Runtime.InteropServices;

using Window = System.Windows.Window;
using Application = System.Windows.Application;
using WindowState = System.Windows.WindowState;
using WindowStyle = System.Windows.WindowStyle;
using ResizeMode = System.Windows.ResizeMode;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;
using SystemParameters = System.Windows.SystemParameters;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class FullScreenCommand : CommandBase
    {
        #region "private members"

        private readonly ViewerUIStates ViewerUIStates;
        /// <summary>
        /// Height, width, left and top hold the window's bounds in device-independent units,
        /// captured when going full screen and restored on exit.
        /// </summary>
        private double HeightBeforeFullScreen { get; set; }
        private double WidthBeforeFullScreen { get; set; }
        private double LeftBeforeFullScreen { get; set; }
        private double TopBeforeFullScreen { get; set; }
        /// <summary>
        /// This is set on entering full screen and after EnsureFullScreen rescales the saved
        /// position. EnsureFullScreen compares it with the current scale to detect DPI changes made
        /// while full screen.
        /// </summary>
        private double ScalingFactorBeforeFullScreen { get; set; }
        private WindowState WindowStateBeforeFullScreen { get; set; }
        /// <summary>
        /// Working-area origin of a non-primary monitor in device-independent units, with the
        /// window's offsets from it below; these are set only when entering full screen on a
        /// non-primary screen.
        /// </summary>
        private double ActiveScreenWorkingAreaXBeforeFullScreen { get; set; }
        private double ActiveScreenWorkingAreaYBeforeFullScreen { get; set; }
        private double DifferenceBetweenLeftAndActiveScreenWorkingAreaX { get; set; }
        private double DifferenceBetweenTopAndActiveScreenWorkingAreaY { get; set; }

        #endregion

        #region "constructor"

        public FullScreenCommand(ViewerUIStates ViewerUIStates)
        {
            try
            {
                this.ViewerUIStates = ViewerUIStates;
            }
            catch (System.Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region "private methods"

        /// <summary>
        /// Divides the primary screen's width in physical pixels by WPF's width in
        /// device-independent units. For example, 2880 / 1920 gives 1.5, which callers use to turn
        /// Screen pixel bounds into window coordinates.
        /// </summary>
        private double GetScalingFactorOfPrimaryScreen()
        {
            return Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void ProcessFullScreenCommand(FullScreenCommands Command)
        {
            Window MainWindow = Application.Current.MainWindow;
            Screen ActiveScreen = Screen.FromHandle(new WindowInteropHelper(MainWindow).Handle);
            double ScalingFactorOfPrimaryScreen = GetScalingFactorOfPrimaryScreen();

            switch (Command)
            {
                case FullScreenCommands.EnsureFullScreenDueToDisplaySettingsChanged:
                    EnsureFullScreen(MainWindow, ActiveScreen, ScalingFactorOfPrimaryScreen);
                    break;
                case FullScreenCommands.FullScreenMode:
                    EnterFullScreenMode(MainWindow, ActiveScreen, ScalingFactorOfPrimaryScreen);
                    break;
                case FullScreenCommands.ExitFullScreenMode:
                    ExitFullScreenMode(MainWindow, ActiveScreen, ScalingFactorOfPrimaryScreen);
                    break;
                // Values outside the three handled cases are only logged, and the window is left
                // unchanged.
                default:
                    Logger.Error($"Unhandled fullscreen mode command: {Command}");
                    break;

            }
        }

        /// <summary>
        /// Reads the primary display's mode through EnumDisplaySettings and divides its pixel width
        /// by WPF's primary width, rounded to two places. For example, 2560 / 1706.67 rounds to
        /// 1.5. The result is stored and compared to detect scale changes between enter and ensure.
        /// </summary>
        private double CalculateScalingFactor()
        {
            NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(typeof(NativeMethods.DEVMODE));
            NativeMethods.EnumDisplaySettings(Screen.PrimaryScreen.DeviceName, -1, ref dm);
            decimal CalculatedScalingFactor = decimal.Divide(dm.dmPelsWidth, (decimal)SystemParameters.PrimaryScreenWidth);
            return (double)System.Math.Round(CalculatedScalingFactor, 2);
        }

        private void EnsureFullScreen(Window MainWindow, Screen ActiveScreen, double ScalingFactorOfPrimaryScreen)
        {
            Logger.Info("Ensuring FullScreen Due To Display Settings Changes");

            //This is inorder to determine if the current scaling factor is different from what it was before ensuring full screen or not.
            //This helps us in restoring back to the previous size before Entering FullScreen (ExitFullscreenMode).
            double CurrentScalingFactor = CalculateScalingFactor();
            //Save the users state in order to restore back when he clicks on restore down from full screen.
            //Already in full screen, the state saved on entering it is the user's and is kept.
            if (!ViewerUIStates.FullScreenModeActive)
            {
                HeightBeforeFullScreen = MainWindow.Height;
                WidthBeforeFullScreen = MainWindow.Width;
                LeftBeforeFullScreen = MainWindow.Left;
                TopBeforeFullScreen = MainWindow.Top;
                WindowStateBeforeFullScreen = MainWindow.WindowState;
            }

            //Opt for WindowStyle.None,since this is the optimistic approach 
            MainWindow.WindowStyle = WindowStyle.None;
            ViewerUIStates.FullScreenModeActive = true;

            //Set the window to Normal from maximized
            if (MainWindow.WindowState != WindowState.Normal)
            {
                // The explicit bounds set below are applied to a Normal window, so a maximized
                // window is first set back to Normal.
                MainWindow.WindowState = WindowState.Normal;
            }

            //Remap the Left and Top values of the main window if the current scaling factor is different from what it was before ensuring full screen
            if (CurrentScalingFactor != ScalingFactorBeforeFullScreen)
            {
                // Worked example: a left of 200 saved at scale 1.0 and now seen at 1.5 becomes 200
                // × 1.5 / 1.0 = 300; top is scaled the same way.
                LeftBeforeFullScreen = LeftBeforeFullScreen * (CurrentScalingFactor / ScalingFactorBeforeFullScreen);
                TopBeforeFullScreen = TopBeforeFullScreen * (CurrentScalingFactor / ScalingFactorBeforeFullScreen);
                // The kept position is now in the current scale, so a later change rescales it once.
                ScalingFactorBeforeFullScreen = CurrentScalingFactor;
            }
            // Screen bounds are in physical pixels and are divided by the primary ratio; a monitor
            // at x = 1920 px with ratio 1.5 puts the window at left 1280. NoResize then stops the
            // borderless window from being resized at its edges.
            MainWindow.Left = ActiveScreen.Bounds.Left / ScalingFactorOfPrimaryScreen;
            MainWindow.Top = ActiveScreen.Bounds.Top / ScalingFactorOfPrimaryScreen;
            MainWindow.Width = ActiveScreen.Bounds.Width / ScalingFactorOfPrimaryScreen;
            MainWindow.Height = ActiveScreen.Bounds.Height / ScalingFactorOfPrimaryScreen;
            MainWindow.ResizeMode = ResizeMode.NoResize;
        }

        private void EnterFullScreenMode(Window MainWindow, Screen ActiveScreen, double ScalingFactorOfPrimaryScreen)
        {
            Logger.Info("FullScreenMode clicked");

            double CurrentScalingFactor = CalculateScalingFactor();

            // Captured before the style and state change, so exit can return to the size, position
            // and maximized state the user had.
            HeightBeforeFullScreen = MainWindow.Height;
            WidthBeforeFullScreen = MainWindow.Width;
            LeftBeforeFullScreen = MainWindow.Left;
            TopBeforeFullScreen = MainWindow.Top;
            WindowStateBeforeFullScreen = MainWindow.WindowState;

            MainWindow.WindowStyle = WindowStyle.None;
            ViewerUIStates.FullScreenModeActive = true;

            if (MainWindow.WindowState != WindowState.Normal)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            ScalingFactorBeforeFullScreen = CurrentScalingFactor;

            // On a secondary monitor the position is also kept as an offset from that monitor's
            // working area. For example, window left 1400 with working area X 1280 gives an offset
            // of 120, which exit adds to the working area in force then.
            if (!ActiveScreen.Primary)
            {
                ActiveScreenWorkingAreaXBeforeFullScreen = ActiveScreen.WorkingArea.X / ScalingFactorOfPrimaryScreen;
                ActiveScreenWorkingAreaYBeforeFullScreen = ActiveScreen.WorkingArea.Y / ScalingFactorOfPrimaryScreen;
                DifferenceBetweenLeftAndActiveScreenWorkingAreaX = LeftBeforeFullScreen - ActiveScreenWorkingAreaXBeforeFullScreen;
                DifferenceBetweenTopAndActiveScreenWorkingAreaY = TopBeforeFullScreen - ActiveScreenWorkingAreaYBeforeFullScreen;
            }

            MainWindow.Left = ActiveScreen.Bounds.Left / ScalingFactorOfPrimaryScreen;
            MainWindow.Top = ActiveScreen.Bounds.Top / ScalingFactorOfPrimaryScreen;
            MainWindow.Width = ActiveScreen.Bounds.Width / ScalingFactorOfPrimaryScreen;
            MainWindow.Height = ActiveScreen.Bounds.Height / ScalingFactorOfPrimaryScreen;
            MainWindow.ResizeMode = ResizeMode.NoResize;
        }

        private void ExitFullScreenMode(Window MainWindow, Screen ActiveScreen, double ScalingFactorOfPrimaryScreen)
        {
            Logger.Info("ExitFullScreenMode clicked");

            // Resizing and the single border come back first; clearing the flag means a later
            // EnsureFullScreen captures new bounds instead of keeping these.
            MainWindow.ResizeMode = ResizeMode.CanResize;
            MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
            ViewerUIStates.FullScreenModeActive = false;

            // A window that was maximized is simply maximized again; otherwise the saved width and
            // height are reapplied.
            if (WindowStateBeforeFullScreen != WindowState.Maximized)
            {
                MainWindow.Width = WidthBeforeFullScreen;
                MainWindow.Height = HeightBeforeFullScreen;

                // ActiveScreen is the monitor the window is on now. A secondary screen gets its
                // current working-area origin plus the saved offset; the primary screen gets the
                // saved left and top, which EnsureFullScreen may have rescaled.
                if (!ActiveScreen.Primary)
                {
                    MainWindow.Left = (ActiveScreen.WorkingArea.X / ScalingFactorOfPrimaryScreen) + DifferenceBetweenLeftAndActiveScreenWorkingAreaX;
                    MainWindow.Top = (ActiveScreen.WorkingArea.Y / ScalingFactorOfPrimaryScreen) + DifferenceBetweenTopAndActiveScreenWorkingAreaY;
                }
                else
                {
                    MainWindow.Left = LeftBeforeFullScreen;
                    MainWindow.Top = TopBeforeFullScreen;
                }
            }
            else
            {
                MainWindow.WindowState = WindowState.Maximized;
            }
        }

        #endregion

        #region "public methods"

        /// <summary>
        /// Task.Delay(0) returns an already completed task, so the await does not yield and
        /// processing runs at once. A null or non-FullScreenCommands parameter throws on the cast
        /// and is caught here, since exceptions leaving an async void method are not returned to
        /// the caller.
        /// </summary>
        public async override void Execute(object parameter)
        {
            try
            {
                await Task.Delay(0);
                ProcessFullScreenCommand((FullScreenCommands)parameter);
            }
            catch (System.Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion
    }
}
