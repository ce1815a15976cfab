/*
 * Builds the idle-session-timeout control from its markup and sends any exception raised during
 * that load to the crash handler.
 */
namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for IdleSessionTimeoutView.xaml
    /// </summary>
    public partial class IdleSessionTimeoutView : UserControl
    {
        public IdleSessionTimeoutView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // The catch does not rethrow, and the handler gets the RelaunchNewUI argument.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
