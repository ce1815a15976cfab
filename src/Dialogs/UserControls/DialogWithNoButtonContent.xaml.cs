/*
 * Shows a text message in a dialog body that has no buttons. The constructor stores the message,
 * and the Loaded handler writes it into the MessageBox element. Any exception in either step goes
 * to the crash handler with the relaunch-UI argument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Dialogs.UserControls
{
    public partial class DialogWithNoButtonContent : UserControl
    {
        #region Properties
        private string Message { get; set; }
        #endregion

        #region Initialization
        public DialogWithNoButtonContent(string Message)
        {
            try
            {
                InitializeComponent();

                this.Message = Message;
                // The text is written on Loaded rather than here. The handler stays attached, so
                // every later Loaded writes the same stored message again.
                this.Loaded += DialogWithNoButtonContent_Loaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region Event Handlers
        private void DialogWithNoButtonContent_Loaded(object sender, RoutedEventArgs e)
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
        #endregion
    }
}
