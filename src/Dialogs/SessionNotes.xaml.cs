/*
 * Hosts the session notes editor: a SessionNotesContent built from the session details, the save
 * command and the HTTP client service is placed inside the shared DialogSkeleton frame. The window
 * can be closed from two sides, the content's close event and the skeleton's close button. Both
 * handlers remove both subscriptions and then close. Title, icon and caption height are set in the
 * Loaded handler, which is also where the close button gets wired.
 */
#region namespaces

using System;
using System.Windows;
using System.Windows.Media;
using ViewerUI.Dialogs.UserControls;
using ViewerUI.Models;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;
using ViewerUI.ViewModels.Commands;
#endregion

namespace ViewerUI.Dialogs
{
    /// <summary>
    /// Session notes dialog logic
    /// </summary>
    public partial class SessionNotes : Window
    {
        #region Private fields
        
        /// <summary>
        /// Session notes dialog content property
        /// </summary>
        private readonly SessionNotesContent SessionNotesContent;
        #endregion

        /// <summary>
        /// Initialize an instance of session notes dialog
        /// </summary>
        public SessionNotes(SessionDetails SessionDetails, CommandBase SaveSessionNotes, HttpClientService HttpClientService)
        {
            try
            {
                InitializeComponent();

                // The three arguments go to the content unchanged, and this window keeps none of
                // them itself.
                SessionNotesContent = new SessionNotesContent(SessionDetails, SaveSessionNotes, HttpClientService);
                // This is subscribed at construction, while the close button is only wired in
                // Loaded, so before loading only the content can close the window.
                SessionNotesContent.CloseDialog += SessionNotesContent_CloseDialog;
                
                DialogSkeleton.DialogContent.Content = SessionNotesContent;
                
                Loaded += SessionNotes_Loaded;

                Logger.Info("Displaying Session notes dialog");
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #region events handler

        /// <summary>
        /// Handle close dialog event from session notes dialog content
        /// </summary>
        private void SessionNotesContent_CloseDialog()
        {
            try
            {
                // Removing both handlers before Close means that whichever close path fires first,
                // the other can no longer run against the closed window.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;

                SessionNotesContent.CloseDialog -= SessionNotesContent_CloseDialog;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handle session notes dialog loaded events
        /// </summary>
        private void SessionNotes_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The title bar's measured height, known only after layout, becomes the caption
                // area.
                WindowChrome.CaptionHeight = DialogSkeleton.Titlebar.ActualHeight;
                DialogSkeleton.DialogIcon.Source = Application.Current.Resources["AssistLogoWhiteDrawingImage"] as DrawingImage;
                DialogSkeleton.DialogTitle.Text = Application.Current.Resources["SessionNotes"].ToString();
                DialogSkeleton.CloseDialog.Click += CloseDialog_Click;
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Session notes dialog close dialog click event
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same teardown as the content handler: both subscriptions go before Close.
                DialogSkeleton.CloseDialog.Click -= CloseDialog_Click;

                SessionNotesContent.CloseDialog -= SessionNotesContent_CloseDialog;

                Close();
            }
            catch (Exception ex)
            {
                //handle exception if any
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion
    }
}
