/*
 * Gives its view the rendering engine message processor that is passed in, through a property
 * whose private setter raises no change notification. Any exception while storing it goes to the
 * crash handler with RelaunchNewUI.
 */
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using System;

namespace ViewerUI.ViewModels
{
    public class ElevateToAdminModeStatusViewModel : ViewModelBase
    {
        public RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; private set; }

        public ElevateToAdminModeStatusViewModel(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
