/*
 * Shows a title and a message in the DialogSkeleton frame with no action buttons, so the
 * skeleton's close button is the only close path in this class. The constructor stores the title
 * and builds the content. Loaded sets the icon, caption height, title and content, and hooks the
 * close button, which unhooks itself and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogWithNoButton.xaml
    /// </summary>
    public partial class DialogWithNoButton : Window
    {
        private readonly DialogWithNoButtonContent DialogWithNoButtonContent;
        public string DialogTitle { get; private set; }
        public DialogWithNoButton(string DialogTitle, string Message)
        {
            try
            {
                InitializeComponent();
                this.DialogTitle = DialogTitle;
                // The content is created here but placed into the skeleton only in Loaded, unlike
                // the other dialogs, so the frame shows no message until the window loads.
                DialogWithNoButtonContent = new DialogWithNoButtonContent(Message);
                Loaded += DialogWithNoButton_Loaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void DialogWithNoButton_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as System.Windows.Media.DrawingImage;
                // The height is read after layout so that the caption area matches the rendered
                // title bar.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogTitle.Text = DialogTitle;
                DialogSkeleton.DialogContent.Content = DialogWithNoButtonContent;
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
                Close();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
