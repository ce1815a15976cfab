/*
 * Builds the customer invite screen from a SessionDetails: it formats the session ID for display,
 * composes the join URL and guide text, and counts down the key's remaining validity once per
 * second on a DispatcherTimer. Each tick shortens KeyValidTillTimeSpan and rewrites the
 * KeyValidTill text, raising SessionExpiryTimerAboutToExpire in the last two minutes; once no time
 * is left the timer stops and the main view model is told the join duration was exceeded. The main
 * view model can also stop the countdown early through its StopCustomerJoinDurationTimer event,
 * which the constructor subscribes to. Each method passes exceptions to the crash handler with
 * RelaunchNewUI.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ViewerUI.Models;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class CustomerInviteViewModel : ViewModelBase
    {
        private readonly string _SessionID;
        /// <summary>
        /// Remaining key validity, set from the milliseconds in SessionDetails.KeyValidTill and
        /// lowered by one second per tick.
        /// </summary>
        public TimeSpan KeyValidTillTimeSpan { get; set; }

        /// <summary>
        /// Created on the thread that builds the view model, so its Tick handler runs there and can
        /// set bound properties directly.
        /// </summary>
        public readonly DispatcherTimer DispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Raised on every tick that leaves less than two minutes, not just once.
        /// </summary>
        public event Action SessionExpiryTimerAboutToExpire;

        private string _KeyValidTill;
        public string KeyValidTill
        {
            get
            {
                return _KeyValidTill;
            }

            set
            {
                // Skips the notification when the text is unchanged.
                if (_KeyValidTill != value)
                {
                    _KeyValidTill = value;
                    OnPropertyChanged(nameof(KeyValidTill));
                }
            }
        }

        private string _GuideMessage;
        public string GuideMessage
        {
            get
            {
                return _GuideMessage;
            }

            set
            {
                if (_GuideMessage != value)
                {
                    _GuideMessage = value;
                    OnPropertyChanged(nameof(GuideMessage));
                }
            }
        }

        private string _JoinURL;
        public string JoinURL
        {
            get
            {
                return _JoinURL;
            }

            set
            {
                _JoinURL = value;
                OnPropertyChanged(nameof(JoinURL));
            }
        }

        private CommandBase _CopyTextToClipboard;
        public CommandBase CopyTextToClipboard
        {
            get
            {
                return _CopyTextToClipboard;
            }

            set
            {
                _CopyTextToClipboard = value;
                OnPropertyChanged(nameof(CopyTextToClipboard));
            }
        }

        private CommandBase _InviteCustomerViaEmail;
        public CommandBase InviteCustomerViaEmail
        {
            get
            {
                return _InviteCustomerViaEmail;
            }

            set
            {
                _InviteCustomerViaEmail = value;
                OnPropertyChanged(nameof(InviteCustomerViaEmail));
            }
        }

        /// <summary>
        /// Groups the raw ID as three characters, three characters and the rest, joined by dashes,
        /// so "123456789" becomes "123-456-789". A null or empty ID gives an empty string; an ID of
        /// fewer than six characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string SessionID
        {
            get
            {
                StringBuilder SessionIDSB = new StringBuilder();

                if (!String.IsNullOrEmpty(_SessionID))
                {
                    SessionIDSB.Append(_SessionID.Substring(0, 3));
                    SessionIDSB.Append('-');
                    SessionIDSB.Append(_SessionID.Substring(3, 3));
                    SessionIDSB.Append('-');
                    SessionIDSB.Append(_SessionID.Substring(6));
                }

                return SessionIDSB.ToString();
            }
        }

        /// <summary>
        /// The guide message puts the join server between two localized resource strings. The
        /// constructor also subscribes to an event on the MainViewModel reached through the main
        /// window's DataContext, so that DataContext must already be a MainViewModel; otherwise the
        /// cast throws and the crash handler relaunches the UI.
        /// </summary>
        public CustomerInviteViewModel(SessionDetails SessionDetails,CommandBase InviteCustomerViaEmail,CommandBase CopyTextToClipboard)
        {
            try
            {
                _SessionID = SessionDetails.SessionID;
                // Uses the raw session ID, not the dashed form that SessionID returns.
                JoinURL = "https://" + SessionDetails.JoinServer + "/" + SessionDetails.SessionID;
                // Parses the validity and, if it is positive, starts the countdown before the
                // commands are assigned.
                ConfigureKeyValidTillTimer(SessionDetails.KeyValidTill);
                this.InviteCustomerViaEmail = InviteCustomerViaEmail;
                this.CopyTextToClipboard = CopyTextToClipboard;
                GuideMessage = Application.Current.Resources["CustomerInviteDialogGuideMsg1"].ToString() + ' ' + SessionDetails.JoinServer + ' ' + Application.Current.Resources["CustomerInviteDialogGuideMsg3"].ToString();
                ((MainViewModel)Application.Current.MainWindow.DataContext).StopCustomerJoinDurationTimer += MainViewModel_StopCustomerJoinDurationTimer;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

        }

        /// <summary>
        /// Each call subscribes DispatcherTimer_Tick again, and two subscriptions would take two
        /// seconds off per tick; ConfigureKeyValidTillTimer calls it once, and only for a positive
        /// validity.
        /// </summary>
        public void StartKeyValidTillTimer()
        {
            try
            {
                DispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                DispatcherTimer.Tick += DispatcherTimer_Tick;
                DispatcherTimer.Start();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Counts down while time remains; the first tick that finds zero or less stops the timer
        /// and hands off. Example: 2500 ms starts at 2.5 s; ticks give 1.5 s, 0.5 s and then -0.5
        /// s, which displays as " 00 second"; the next tick stops the timer and calls
        /// HandleKeyValidTimerRanOut.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (KeyValidTillTimeSpan.TotalSeconds > 0)
                {
                    KeyValidTillTimeSpan = KeyValidTillTimeSpan.Subtract(TimeSpan.FromSeconds(1));
                    UpdateTimeDisplay();
                }
                else
                {
                    DispatcherTimer.Stop();
                    HandleKeyValidTimerRanOut();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void UpdateTimeDisplay()
        {
            try
            {
                // Whole days count as hours, so a key valid for a day or more is not about to
                // expire.
                if ((int)KeyValidTillTimeSpan.TotalHours <= 0)
                {
                    // Fires when the remaining time is under one hour and its minutes part is 0 or
                    // 1.
                    if (KeyValidTillTimeSpan.Minutes < 2) SessionExpiryTimerAboutToExpire?.Invoke();
                }

                // Builds text that begins with a space, such as " 02 hours 05 minutes 09 seconds".
                // Hours come from TotalHours, so 1 day and 3 hours shows " 27 hours".
                string Result = "";

                if ((int)KeyValidTillTimeSpan.TotalHours > 0)
                {
                    if ((int)KeyValidTillTimeSpan.TotalHours > 1)
                    {
                        Result = Result + String.Format(" {0:D2} hours", (int)KeyValidTillTimeSpan.TotalHours);
                    }
                    else
                    {
                        Result = Result + String.Format(" {0:D2} hour", (int)KeyValidTillTimeSpan.TotalHours);
                    }
                }

                // Zero minutes are left out, but seconds are always appended, and 0 or 1 second
                // takes the singular. So exactly one hour reads " 01 hour 00 second".
                if (KeyValidTillTimeSpan.Minutes > 0)
                {
                    if (KeyValidTillTimeSpan.Minutes > 1)
                    {
                        Result = Result + String.Format(" {0:D2} minutes", KeyValidTillTimeSpan.Minutes);
                    }
                    else
                    {
                        Result = Result + String.Format(" {0:D2} minute", KeyValidTillTimeSpan.Minutes);
                    }
                }

                if (KeyValidTillTimeSpan.Seconds > 1)
                {
                    Result = Result + String.Format(" {0:D2} seconds", KeyValidTillTimeSpan.Seconds);
                }
                else
                {
                    Result = Result + String.Format(" {0:D2} second", KeyValidTillTimeSpan.Seconds);
                }

                KeyValidTill = Result;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

        }

        /// <summary>
        /// Reaches the main view model through the main window's DataContext, not through a stored
        /// reference.
        /// </summary>
        private void HandleKeyValidTimerRanOut()
        {
            try
            {
                ((MainViewModel)Application.Current.MainWindow.DataContext).CustomerJoinDurationTimerExceeded();
                Logger.Info("Moved to CustomerJoinDurationTimerExceeded exceeded page");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Handler for the main view model's StopCustomerJoinDurationTimer event, subscribed in the
        /// constructor. The IsEnabled check means that a repeated event, after the timer has
        /// stopped, neither stops it again nor logs again.
        /// </summary>
        private void MainViewModel_StopCustomerJoinDurationTimer()
        {
            try
            {
                if (DispatcherTimer.IsEnabled)
                {
                    DispatcherTimer.Stop();
                    Logger.Info("Customer join duration timer stopped");
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Reads the validity as whole milliseconds. A positive value such as "90000" becomes 1
        /// minute 30 seconds and starts the countdown, and its first text appears after the first
        /// tick. Zero or a negative value is only logged and leaves KeyValidTill null. Text that is
        /// not an int, including a number above int.MaxValue, shows a placeholder instead.
        /// </summary>
        private void ConfigureKeyValidTillTimer(string KeyValidTill)
        {
            try
            {
                bool ValidInt = int.TryParse(KeyValidTill, out int KeyValidTillInMilliseconds);

                if (ValidInt)
                {
                    if (KeyValidTillInMilliseconds > 0)
                    {
                        KeyValidTillTimeSpan = TimeSpan.FromMilliseconds(KeyValidTillInMilliseconds);
                        StartKeyValidTillTimer();
                    }
                    else
                    {
                        Logger.Error(String.Format("KeyValidTill value is {0}", KeyValidTillInMilliseconds));
                    }
                }
                else
                {
                    // The "this." is needed because the parameter KeyValidTill hides the property
                    // of the same name.
                    this.KeyValidTill = "-- hours -- minutes -- seconds";
                    Logger.Error("Invalid input from rendering engine for KeyValidTill");
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
