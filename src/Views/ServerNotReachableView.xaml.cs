namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ServerNotReachableView.xaml
    /// </summary>
    public partial class ServerNotReachableView : UserControl
    {
        /// <summary>
        /// If the XAML cannot load, the crash handler relaunches a new UI rather than letting the
        /// exception escape.
        /// </summary>
        public ServerNotReachableView()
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
