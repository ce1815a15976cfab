/*
 * Shows an error message about elevating to admin mode, with a button that opens a troubleshooting
 * help page. The constructor stores the message, and the Loaded handler copies it into MessageBox.
 * UpdateErrorMessage replaces both the stored and the shown text, so the newest message survives a
 * later Loaded. Every handler passes exceptions to the crash handler with a request to relaunch
 * the UI.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for ElevateToAdminModeErrorBoxContent.xaml
    /// </summary>
    public partial class ElevateToAdminModeErrorBoxContent : UserControl
    {
        private const string TroubleshootElevateToAdminModeLink = @"https://help.vendor.example/kb/troubleshooting-run-as-service";
        /// <summary>
        /// Holds the text the Loaded handler writes into MessageBox; the constructor sets it and
        /// UpdateErrorMessage replaces it.
        /// </summary>
        private string Message { get; set; }

        public ElevateToAdminModeErrorBoxContent(string Message)
        {
            try
            {
                InitializeComponent();
                this.Message = Message;
                this.Loaded += ElevateToAdminModeErrorBoxContent_Loaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Each time it runs, it writes the stored message, so it shows the latest text passed in.
        /// </summary>
        private void ElevateToAdminModeErrorBoxContent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBox.Text = Message;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void TroubleshootElevateToAdminMode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute must be true so the shell opens the web address in the default
                // browser instead of trying to run it as an executable.
                Process.Start(new ProcessStartInfo(TroubleshootElevateToAdminModeLink) { UseShellExecute = true });
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Updates the text shown right away, whether or not the control has loaded yet.
        /// </summary>
        public void UpdateErrorMessage(string Message)
        {
            try
            {
                // Kept as well, so a Loaded that comes later shows this message.
                this.Message = Message;
                MessageBox.Text = Message;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
