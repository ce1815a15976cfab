/*
 * Holds what the summary view shows after a session ends: the session and agent details, a
 * localized ended message and two commands. The commands come from the constructor, while the
 * details and the message are filled in later by PopulateSessionSummaryView, so
 * SessionEndedMessage is null until that call. Errors in both places are logged as fatal instead
 * of going to the crash handler.
 */
using System;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class SessionSummaryViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-properties that raise no PropertyChanged, unlike SessionEndedMessage.
        /// </summary>
        public SessionDetails SessionDetails { get; set; }
        public AgentDetails AgentDetails { get; set; }

        private string _SessionEndedMessage;
        public string SessionEndedMessage
        {
            get
            {
                return _SessionEndedMessage;
            }

            set
            {
                if (_SessionEndedMessage != value)
                {
                    _SessionEndedMessage = value;
                    OnPropertyChanged(nameof(SessionEndedMessage));
                }
            }
        }

        private CommandBase _SessionNotes;
        public CommandBase SessionNotes
        {
            get
            {
                return _SessionNotes;
            }

            set
            {
                _SessionNotes = value;
                OnPropertyChanged(nameof(SessionNotes));
            }
        }

        private CommandBase _LeaveFeedback;
        public CommandBase LeaveFeedback
        {
            get
            {
                return _LeaveFeedback;
            }

            set
            {
                _LeaveFeedback = value;
                OnPropertyChanged(nameof(LeaveFeedback));
            }
        }

        public SessionSummaryViewModel(CommandBase SessionNotes,CommandBase LeaveFeedback)
        {
            try
            {
                this.SessionNotes = SessionNotes;
                this.LeaveFeedback = LeaveFeedback;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }

        }

        /// <summary>
        /// The details are stored before the message is built, so if building fails they are kept
        /// while SessionEndedMessage keeps its old value. A null SessionDetails or AgentDetails
        /// throws at the first member access, and that exception is caught and logged.
        /// </summary>
        public void PopulateSessionSummaryView(SessionDetails SessionDetails, AgentDetails AgentDetails)
        {
            try
            {
                this.SessionDetails = SessionDetails;
                this.AgentDetails = AgentDetails;

                // Used as a composite format string: {0} receives a name, and any higher
                // placeholder index would throw FormatException, which is caught below.
                string BaseSessionEndedMessage = Application.Current.Resources["YourSessionWithCustomerHasEnded"].ToString();
                string SessionEndedMessage = "";

                // When IsSessionURS is set, the agent's device name fills the placeholder;
                // otherwise the agent's name does.
                if (SessionDetails.IsSessionURS)
                {
                    SessionEndedMessage = String.Format(BaseSessionEndedMessage, AgentDetails.AgentDeviceName);
                }
                else
                {
                    SessionEndedMessage = String.Format(BaseSessionEndedMessage, AgentDetails.AgentName);
                }

                this.SessionEndedMessage = SessionEndedMessage;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }

        }
    }
}
