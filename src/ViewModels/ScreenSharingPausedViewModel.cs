/*
 * Exposes a Chat command to its view, raising PropertyChanged whenever the command is replaced.
 * The constructor only stores the command passed in, and any exception goes to the crash handler
 * with RelaunchNewUI.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class ScreenSharingPausedViewModel : ViewModelBase
    {
        private CommandBase _Chat;
        public CommandBase Chat
        {
            get
            {
                return _Chat;
            }

            set
            {
                _Chat = value;
                OnPropertyChanged(nameof(Chat));
            }
        }

        public ScreenSharingPausedViewModel(CommandBase Chat)
        {
            try
            {
                this.Chat = Chat;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
