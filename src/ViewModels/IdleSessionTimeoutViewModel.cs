/*
 * Exposes one EndSession command to its view, raising PropertyChanged each time the command is
 * assigned. The constructor stores the command and logs any exception as fatal rather than calling
 * the crash handler.
 */
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;
using System;

namespace ViewerUI.ViewModels
{
    public class IdleSessionTimeoutViewModel : ViewModelBase
    {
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

        public IdleSessionTimeoutViewModel(CommandBase EndSession)
        {
            try
            {
                this.EndSession = EndSession;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }
    }
}
