using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Logic of Notification window
    /// </summary>
    public partial class Notification : Window
    {
        /// <summary>
        /// Timer to automatically close notification window after a particular interval
        /// </summary>
        private DispatcherTimer DestroyWindowTimer { get; set; }

        /// <summary>
        /// Initialize an instance of notification window
        /// </summary>
        public Notification(DrawingImage NotificationSeverityIcon, string NotificationMessage, string HyperlinkMessage, ICommand HyperlinkCommand)
        {
            try
            {
                InitializeComponent();

                // The 20-second auto-close starts at construction, not when the window is shown.
                InitiateDestroyWindowTimer();

                NotificationIcon.Source = NotificationSeverityIcon;
                this.NotificationMessage.Text = NotificationMessage;
                NotificationHyperlinkMessage.Text = HyperlinkMessage;
                NotificationHyperlink.Command = HyperlinkCommand;

                // Sizing comes before positioning, because PositionWindow centres the window using
                // Width.
                AdjustWindowSize();

                PositionWindow(this, EventArgs.Empty);
                // The notification follows the main window when it moves, until it closes.
                Window MainWindow = Application.Current.MainWindow;
                MainWindow.LocationChanged += PositionWindow;
                Closed += (Sender, Args) => MainWindow.LocationChanged -= PositionWindow;

                // ShowActivated false keeps the notification from taking focus. Toggling Topmost
                // on and off brings it to the front once without pinning it above other windows.
                ShowActivated = false;

                Topmost = true;
                Topmost = false;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// To reposition notification window to keep it at the top center position of MainWindow, just below its title bar
        /// </summary>
        private void PositionWindow(object sender, EventArgs e)
        {
            try
            {
                //get instance of main window
                Window MainWindow = Application.Current.MainWindow;

                //look into the main window to get the required main window elements
                Border TitleBarBorder = MainWindow.FindName("TitleBarBorder") as Border;
                // FindName returns null if these named elements are missing. Reading them would
                // then throw, and the catch relaunches the UI.
                Border MainWindowBorder = MainWindow.FindName("MainWindowBorder") as Border;

                double TopOffset = 0;
                double LeftOffset = 0;

                // These private Window fields are read by reflection. If either is missing,
                // GetField returns null and this line throws.
                LeftOffset = (double)typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainWindow);
                TopOffset = (double)typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainWindow);

                //place the notification window below the title bar to maintain top position vertically
                if (TitleBarBorder.Visibility == Visibility.Collapsed)
                    Top = TopOffset + MainWindowBorder.BorderThickness.Top;
                else
                    Top = TopOffset + TitleBarBorder.Height + MainWindowBorder.BorderThickness.Top;

                //move the notification window to maintain center position horizontally
                Left = LeftOffset + (MainWindow.ActualWidth - Width) / 2;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// To adjust size of notification window according to size of main window.
        /// The notification message can be of atmax 50% of main window's width keeping quite a space suitable to initiating a new session to gracefully fit in the notification message
        /// </summary>
        private void AdjustWindowSize()
        {
            try
            {
                //if the window width is more than 50% of the main window width then text will overflow the notification window
                MessageBox.MaxWidth = Application.Current.MainWindow.ActualWidth * 0.5;
                // Measuring against half the main window's width, with unlimited height, wraps
                // long messages and gives their natural height.
                MessageBox.Measure(new Size(MessageBox.MaxWidth, double.PositiveInfinity));

                //set the control's width and height
                MessageBox.Height = MessageBox.DesiredSize.Height;
                // For example, with a main window 1000 wide, the text is at most 500 wide. The
                // window is then 610 wide, adding 110 for the icon and close button, and the
                // height is the text height plus 35.
                MessageBox.Width = MessageBox.DesiredSize.Width;

                //set the notification window heigh and width
                Width = MessageBox.Width + 110;
                Height = MessageBox.Height + 35;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Initiate the notification window's timer to automatically close it after 20 seconds
        /// </summary>
        private void InitiateDestroyWindowTimer()
        {
            try
            {
                //setup the timer instance
                DestroyWindowTimer = new DispatcherTimer();
                // A DispatcherTimer ticks on the UI thread, so Close can be called directly from
                // the tick.
                DestroyWindowTimer.Interval = TimeSpan.FromSeconds(20);
                DestroyWindowTimer.Tick += new EventHandler(CloseNotificationWindow);

                //start the timer
                DestroyWindowTimer.Start();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Close the notification window manually
        /// </summary>
        public void CloseNotificationWindow(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first so it does not tick again. This method also handles
                // the close button in the XAML.
                DestroyWindowTimer.Stop();
                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
