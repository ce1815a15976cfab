/*
 * Shows a dialog, logged as "control not available", that hosts a ControlRestrictionContent built
 * from the passed command inside the DialogSkeleton frame. The constructor wires the content's
 * CloseDialog and defers title-bar setup to Loaded. Loaded sets the caption height, the icon and
 * the ControlRestriction title, then hooks the close button. Either the content's CloseDialog or
 * the close button detaches both handlers and closes the window, and exceptions go to the crash
 * handler with RelaunchNewUI.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for ControlRestriction.xaml
    /// </summary>
    public partial class ControlRestriction : Window
    {
        private readonly ControlRestrictionContent ControlRestrictionContent;
        public ControlRestriction(CommandBase RequestControl)
        {
            try
            {
                InitializeComponent();
                // The command goes straight to the content, and this class never invokes it
                // itself.
                ControlRestrictionContent = new ControlRestrictionContent(RequestControl);
                ControlRestrictionContent.CloseDialog += ControlRestrictionContent_CloseDialog;
                DialogSkeleton.DialogContent.Content = ControlRestrictionContent;
                Loaded += ControlRestriction_Loaded;

                Logger.Info("Displaying control not available dialog");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ControlRestrictionContent_CloseDialog()
        {
            try
            {
                // Unsubscribing before Close stops a later click or content event from reaching
                // the closed window. Removing the click handler is a no-op if Loaded never ran.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                ControlRestrictionContent.CloseDialog -= ControlRestrictionContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ControlRestriction_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is set in Loaded because ActualHeight is only known after layout, and it
                // makes the custom title bar serve as the drag area.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as System.Windows.Media.DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["ControlRestriction"].ToString();
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                ControlRestrictionContent.CloseDialog -= ControlRestrictionContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
