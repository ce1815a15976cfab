namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScreenSharingPausedView.xaml
    /// </summary>
    public partial class ScreenSharingPausedView : UserControl
    {
        /// <summary>
        /// A failure building this view goes to the crash handler, which relaunches a new UI
        /// instead of throwing.
        /// </summary>
        public ScreenSharingPausedView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
