namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConfirmationDeniedView.xaml
    /// </summary>
    public partial class ConfirmationDeniedView : UserControl
    {
        public ConfirmationDeniedView()
        {
            // Any failure while building the view goes to the crash handler with RelaunchNewUI, so
            // the constructor never throws.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // Every caught failure goes to the crash handler, here and in each handler below.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
