/*
 * Gives its view the rendering engine message processor and an EndSession command, both stored
 * once by the constructor behind private setters that raise no change notification. An exception
 * during construction is passed to the crash handler with RelaunchNewUI rather than logged and
 * swallowed.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.ViewModels
{
    public class ScreenSharingBlockedDueToAdminLevelActionViewModel : ViewModelBase
    {
        public RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; private set; }

        public CommandBase EndSession { get; private set; }

        public ScreenSharingBlockedDueToAdminLevelActionViewModel(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, CommandBase EndSession)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.EndSession = EndSession;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
