/*
 * Builds the invalid-session-key control from its XAML, and hands any exception thrown while that
 * XAML loads to the crash handler.
 */
namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InvalidSessionKeyView.xaml
    /// </summary>
    public partial class InvalidSessionKeyView : UserControl
    {
        public InvalidSessionKeyView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // Nothing is rethrown here, and the crash handler receives RelaunchNewUI along
                // with the exception.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
