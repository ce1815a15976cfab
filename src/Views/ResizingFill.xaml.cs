/*
 * Loads the ResizingFill control's markup and routes any exception from that step to the crash
 * handler.
 */
namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ResizingFill.xaml
    /// </summary>
    public partial class ResizingFill : UserControl
    {
        public ResizingFill()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // RelaunchNewUI is the argument passed along, and nothing is rethrown.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
