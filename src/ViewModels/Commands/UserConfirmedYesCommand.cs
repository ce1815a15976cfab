/*
 * Raises UserConfirmedYes when executed and ignores the parameter, leaving subscribers to decide
 * what a yes confirmation does; exceptions from them go to the crash handler.
 */
using ViewerUI.Services.CrashHandler;
using System;

namespace ViewerUI.ViewModels.Commands
{
    public class UserConfirmedYesCommand : CommandBase
    {
        #region "Variables"

        public event Action? UserConfirmedYes;

        #endregion "Variables"

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                UserConfirmedYes?.Invoke();
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
