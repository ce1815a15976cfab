namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CustomerLeftView.xaml
    /// </summary>
    public partial class CustomerLeftView : UserControl
    {
        public CustomerLeftView()
        {
            // Any failure while building the view goes to the crash handler with RelaunchNewUI, so
            // the constructor never throws.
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
