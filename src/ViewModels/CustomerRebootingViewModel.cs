/*
 * Carries a rendering engine message processor and two commands, UserConfirmedYes and EndSession,
 * for its view to bind to. All three are set once in the constructor through private setters that
 * raise no change notification. If storing them fails, the crash handler relaunches the UI.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class CustomerRebootingViewModel : ViewModelBase
    {
        public RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; private set; }

        public CommandBase UserConfirmedYes { get; private set; }
        public CommandBase EndSession { get; private set; }

        public CustomerRebootingViewModel(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, CommandBase UserConfirmedYes, CommandBase EndSession)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.UserConfirmedYes = UserConfirmedYes;
                this.EndSession = EndSession;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
