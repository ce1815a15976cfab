/*
 * Opens the upgrade plan page in the user's default browser through the shell.
 */
using ViewerUI.Services.CrashHandler;
using System;
using System.Diagnostics;

namespace ViewerUI.ViewModels.Commands
{
    public class UpgradePlanCommand : CommandBase
    {
        private const string UpgradePlanLink = "https://www.vendor.example/assist/pricing.html?subscribe=now&_src=AX_Viewer";

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            // UseShellExecute must be true for a URL, because without the shell Process.Start
            // treats the string as an executable path and fails.
            try
            {
                // The shell opens the URL in the default browser.
                Process.Start(new ProcessStartInfo(UpgradePlanLink) { UseShellExecute = true });
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
