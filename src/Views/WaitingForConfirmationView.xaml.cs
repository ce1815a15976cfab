/*
 * Code-behind for a view with no logic of its own. It only builds the controls defined in XAML,
 * and any failure while doing so goes to the crash handler with a request to relaunch the UI.
 */
using System.Windows.Controls;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Views
{
    /// <summary>
    /// Interaction logic for WaitingForConfirmationView.xaml
    /// </summary>
    public partial class WaitingForConfirmationView : UserControl
    {
        public WaitingForConfirmationView()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
