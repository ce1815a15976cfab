/*
 * Shows a captured bitmap in its own window. The constructor builds a ScreenshotContent from the
 * image and the copy and save-as commands, places it in the skeleton's content area and subscribes
 * to its CloseDialog event. Once the window has loaded, it sets the drag caption, icon and title
 * and wires the close button. Both close paths unhook both handlers before calling Close. Any
 * exception goes to the crash handler with a request to relaunch the UI.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shell;

using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for Screenshot.xaml
    /// </summary>
    public partial class Screenshot : Window
    {
        /// <summary>
        /// Kept as a field so both close paths can unsubscribe from the same instance they
        /// subscribed to.
        /// </summary>
        private readonly ScreenshotContent ScreenshotContent;

        public Screenshot(Bitmap Image, CommandBase CopyImageToClipboard, CommandBase ScreenShotSaveAs)
        {
            try
            {
                InitializeComponent();
                ScreenshotContent = new ScreenshotContent(Image, CopyImageToClipboard, ScreenShotSaveAs);
                ScreenshotContent.CloseDialog += ScreenshotContent_CloseDialog;
                DialogSkeleton.DialogContent.Content = ScreenshotContent;
                // Title bar setup waits for Loaded because it reads the title bar's ActualHeight,
                // which is only known after layout.
                Loaded += Screenshot_Loaded;
                Logger.Info("Displaying Screenshot dialog", ".ctor", 33);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Runs when the content asks to close, such as after one of its commands finishes; it
        /// detaches both handlers first so neither can fire again on this window.
        /// </summary>
        private void ScreenshotContent_CloseDialog()
        {
            try
            {
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                ScreenshotContent.CloseDialog -= ScreenshotContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void Screenshot_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Makes the whole rendered title bar act as the draggable caption area of the
                // custom window chrome.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["ScreenshotHeader"].ToString();
                // The close button is hooked only here, so a click before the window has loaded
                // does nothing.
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Same teardown as the content-driven close, but logged as a cancellation.
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Logger.Info("Screenshot cancelled", nameof(CloseDialog_Click), 79);
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;
                ScreenshotContent.CloseDialog -= ScreenshotContent_CloseDialog;
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
