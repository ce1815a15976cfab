/*
 * Supplies its view with an EndSession command and a localized Reason text chosen from a
 * LostConnectionReason. PopulateReason and UpdateReason run the same switch: the three known
 * reasons each map to their own resource string, and any other value maps to a general one and is
 * logged as an error. Either method can set the first text or replace it later. Exceptions go to
 * the crash handler with RelaunchNewUI.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class TemporarilyLostConnectionViewModel : ViewModelBase
    {
        private string _Reason;
        public string Reason
        {
            get
            {
                return _Reason;
            }

            set
            {
                // Notifies only when the text differs, so setting the same reason twice raises
                // PropertyChanged once.
                if (_Reason != value)
                {
                    _Reason = value;
                    OnPropertyChanged(nameof(Reason));
                }
            }
        }

        private CommandBase _EndSession;
        public CommandBase EndSession
        {
            get
            {
                return _EndSession;
            }

            set
            {
                _EndSession = value;
                OnPropertyChanged(nameof(EndSession));
            }
        }

        /// <summary>
        /// Reason stays null until PopulateReason or UpdateReason is called.
        /// </summary>
        public TemporarilyLostConnectionViewModel(CommandBase EndSession)
        {
            try
            {
                this.EndSession = EndSession;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

        }

        /// <summary>
        /// Looks up the resource for the given reason and stores it in Reason; for example,
        /// ConnectionLostOnAgentSide selects the TemporarilyLostConnectionAtCustomerEndReasoning
        /// string.
        /// </summary>
        public void PopulateReason(LostConnectionReason LostConnectionReason)
        {
            try
            {
                switch (LostConnectionReason)
                {
                    case LostConnectionReason.ConnectionLostOnTechnicianSide:
                        Reason = System.Windows.Application.Current.Resources["LostConnectionAtYourEndReasoning"].ToString();
                        break;
                    case LostConnectionReason.ConnectionLostOnAgentSide:
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionAtCustomerEndReasoning"].ToString();
                        break;
                    case LostConnectionReason.AgentLoggedOff:
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionAtCustomerEndDueToLoggingOffReasoning"].ToString();
                        break;
                    // Any other value, including an integer cast to the enum, is logged and still
                    // gets the general reason text, so Reason is set in every case that does not
                    // throw.
                    default:
                        Logger.Error(String.Format("Unhandled LostConnectionReason: {0}", LostConnectionReason));
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionReasoning"].ToString();
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

        }

        /// <summary>
        /// Same mapping as PopulateReason, case for case. A change to one switch has to be made in
        /// the other as well, or the two methods will set different texts for the same reason.
        /// </summary>
        public void UpdateReason(LostConnectionReason LostConnectionReason)
        {
            try
            {
                switch (LostConnectionReason)
                {
                    case LostConnectionReason.ConnectionLostOnTechnicianSide:
                        Reason = System.Windows.Application.Current.Resources["LostConnectionAtYourEndReasoning"].ToString();
                        break;
                    case LostConnectionReason.ConnectionLostOnAgentSide:
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionAtCustomerEndReasoning"].ToString();
                        break;
                    case LostConnectionReason.AgentLoggedOff:
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionAtCustomerEndDueToLoggingOffReasoning"].ToString();
                        break;
                    default:
                        Logger.Error(String.Format("Unhandled LostConnectionReason: {0}", LostConnectionReason));
                        Reason = System.Windows.Application.Current.Resources["TemporarilyLostConnectionReasoning"].ToString();
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
