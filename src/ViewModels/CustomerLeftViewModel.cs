/*
 * Exposes one EndSession command to its view; the setter raises PropertyChanged on every
 * assignment. The constructor only stores the command and logs any exception as fatal instead of
 * calling the crash handler.
 */
using ViewerUI.ViewModels.Commands;
using ViewerUI.Services.Logging;
using System;

namespace ViewerUI.ViewModels
{
    public class CustomerLeftViewModel : ViewModelBase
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

        public CustomerLeftViewModel(CommandBase EndSession)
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
