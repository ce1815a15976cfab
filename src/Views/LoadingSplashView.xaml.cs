/*
 * Creates the loading splash control from its markup and reports any exception from that load to
 * the crash handler with RelaunchNewUI.
 */
namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LoadingSplashView.xaml
    /// </summary>
    public partial class LoadingSplashView : UserControl
    {
        public LoadingSplashView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // The catch swallows the exception after handing it over.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
