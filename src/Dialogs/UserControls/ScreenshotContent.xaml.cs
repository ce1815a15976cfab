using System;
using System.Windows.Controls;
using System.Drawing;

using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;
using ViewerUI.Services.CrashHandler;


namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for ScreenshotContent.xaml
    /// </summary>
    public partial class ScreenshotContent : UserControl
    {
        /// <summary>
        /// Serves the purpose of communicating with dialog view
        /// when triggering/acting on any changes
        /// </summary>
        public event Action CloseDialog;

        /// <summary>
        /// Bitmap image for the image
        /// which will be passed from screenshot command
        /// </summary>
        public Bitmap Image { get; set; }

        /// <summary>
        /// Command for copying image to clipboard
        /// </summary>
        public CommandBase CopyImageToClipboard { get; set; }

        /// <summary>
        /// Command for saving in different location with different name
        /// </summary>
        public CommandBase ScreenShotSaveAs { get; set; }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Image"></param>
        /// <param name="CopyImageToClipboard"></param>
        /// <param name="ScreenShotSaveAs"></param>
        public ScreenshotContent(Bitmap Image, CommandBase CopyImageToClipboard, CommandBase ScreenShotSaveAs)
        {
            try
            {
                // The two commands must be CopyImageToClipboardCommand and
                // ScreenShotSaveAsCommand, or the subscriptions below throw and the crash handler
                // runs.
                Logger.Info("Initializing Screenshot dialog");
                InitializeComponent();

                this.Image = Image;
                this.CopyImageToClipboard = CopyImageToClipboard;
                this.ScreenShotSaveAs = ScreenShotSaveAs;
                
                (CopyImageToClipboard as CopyImageToClipboardCommand).CopySuccess += Screenshot_CopySuccess;
                (ScreenShotSaveAs as ScreenShotSaveAsCommand).SaveSuccess += Screenshot_SaveSuccess;
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// This event handler is triggered when image has been successfully
        /// copied to clipboard. It also takes care of unsubscribing all
        /// the event handler associated within this content.
        /// 
        /// It also invokes CloseDialog() method thus performing
        /// close action to the dialog.
        /// </summary>
        private void Screenshot_CopySuccess()
        {
            // Either success removes both handlers, so whichever of copy or save finishes first
            // closes the dialog and the other can no longer fire into it.
            try
            {
                (CopyImageToClipboard as CopyImageToClipboardCommand).CopySuccess -= Screenshot_CopySuccess;
                (ScreenShotSaveAs as ScreenShotSaveAsCommand).SaveSuccess -= Screenshot_SaveSuccess;

                CloseDialog?.Invoke();
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// This event handler is triggered when image has been successfully
        /// been saved to given location. It also takes care of unsubscribing 
        /// all the event handler associated within this content.
        /// 
        /// It also invokes CloseDialog() method thus performing
        /// close action to the dialog.
        /// </summary>
        private void Screenshot_SaveSuccess()
        {
            // Mirrors the copy handler so the order in which copy and save complete does not
            // matter.
            try
            {
                (CopyImageToClipboard as CopyImageToClipboardCommand).CopySuccess -= Screenshot_CopySuccess;
                (ScreenShotSaveAs as ScreenShotSaveAsCommand).SaveSuccess -= Screenshot_SaveSuccess;

                CloseDialog?.Invoke();
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
