using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

using System.Windows.Controls;
using System.Windows.Input;

using Newtonsoft.Json.Linq;

using ViewerUI.Models;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.Notifications;


namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for SessionNotesContent.xaml
    /// </summary>
    public partial class SessionNotesContent : UserControl
    {
        /// <summary>
        /// Http client service instance
        /// </summary>
        private readonly HttpClientService HttpClientService;


        /// <summary>
        /// Serves the purpose of communicating with dialog view
        /// when triggering/acting on any changes
        /// </summary>
        public event Action CloseDialog;


        /// <summary>
        /// This command will be used to save Session Notes on the UI
        /// </summary>
        public CommandBase SaveSessionNotes { get; private set; }
        /// <summary>
        /// Used to store comments
        /// </summary>
        public string SessionNotesComment { get; set; }
        /// <summary>
        /// Property holding SessionDetails value
        /// </summary>
        public SessionDetails SessionDetails { get; set; }


        /// <summary>
        /// This method will fetch the session notes from server and set
        /// it on the session notes text field.
        /// </summary>
        /// <returns></returns>
        private async Task GetSessionNotesRoutine()
        {
            try
            {
                // A failed request comes back as the APIRequestFailed resource text instead of an
                // exception, so that sentinel is checked before parsing.
                string SessionNotes = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SendSessionNotes,
                                                                                                   null,
                                                                                                   null,
                                                                                                   ContentType.PlainText,
                                                                                                   HttpMethodType.Get);

                //Show notification if unable to fetch data
                if (SessionNotes.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    ShowFailureNotification();
                    return;
                }


                // Non-JSON text other than the failure sentinel throws here and goes to the crash
                // handler.
                JObject SessionNotesObject = JObject.Parse(SessionNotes);

                //Parse and save in respective text fields
                //if and only if the contents are present
                if (SessionNotesObject.ContainsKey("representation"))
                {
                    // Each present field is applied on its own; a response with only a title still
                    // updates the title.
                    JObject Representation = SessionNotesObject["representation"].ToObject<JObject>();
                    if (Representation.ContainsKey("notes"))
                    {
                        // This continuation may run off the UI thread, so controls are touched
                        // only through the dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SessionNotesField.Text = Representation["notes"].ToObject<string>();


                            SessionNotesBox.Opacity = 0.9;
                            // Moving the caret to the end of the first paragraph lets typing
                            // continue after the loaded notes instead of before them.
                            SessionNotesField.Focus();

                            FlowDocument Document = SessionNotesBox.Document;
                            if (Document.Blocks.Count > 0)
                            {
                                Paragraph FirstParagraph = Document.Blocks.FirstBlock as Paragraph;
                                if (FirstParagraph != null)
                                {
                                    TextPointer End = FirstParagraph.ContentEnd;
                                    SessionNotesBox.CaretPosition = End;
                                }
                            }
                        });
                    }

                    if (Representation.ContainsKey("context_title"))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SessionTitleBox.SetText(Representation["context_title"].ToObject<string>());
                        });
                    }
                }
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }

        /// <summary>
        /// Marshals to the UI thread because it is called from the async fetch.
        /// </summary>
        private void ShowFailureNotification()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    NotificationService NotificationService = new NotificationService();
                    NotificationService.ShowNewNotification(NotificationSeverity.Failure, "Unable to get session notes from server");
                }
                catch(Exception e)
                {
                    CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                }
            });
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="SessionDetails"></param>
        /// <param name="SaveSessionNotes"></param>
        /// <param name="HttpClientService"></param>
        public SessionNotesContent(SessionDetails SessionDetails, CommandBase SaveSessionNotes, HttpClientService HttpClientService)
        {
            // The command must be a SaveSessionNotesCommand for the subscriptions below.
            try
            {
                InitializeComponent();


                this.SessionDetails = SessionDetails;
                this.SaveSessionNotes = SaveSessionNotes;
                this.HttpClientService = HttpClientService;

                (this.SaveSessionNotes as SaveSessionNotesCommand).UpdateSessionTitle += SessionNotesContent_UpdateSessionTitle;
                (this.SaveSessionNotes as SaveSessionNotesCommand).CloseDialog += SessionNotesContent_CloseDialog;
                // Fetching waits for Loaded so the title box and notes field exist before server
                // data is written into them.
                this.Loaded += SessionNotesContent_Loaded;
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// This event handler is invoked when this session notes window
        /// has finishing loading. Upon loading it will set SessionDetails.SessionTitle
        /// on the UI window as well as makes a call to fetch further notes from
        /// the server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionNotesContent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The local title is shown at once; the server's context_title may replace it when
                // the fetch returns.
                SessionTitleBox.SetText(SessionDetails.SessionTitle);
                // Not awaited; the routine handles its own errors, and the title stays editable
                // while it runs.
                GetSessionNotesRoutine();
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }


        /// <summary>
        /// Event handler for updating session title.
        /// </summary>
        private void SessionNotesContent_UpdateSessionTitle()
        {
            try
            {
                // Copies the edited text back into the shared SessionDetails so the command saves
                // the current title.
                SessionDetails.SessionTitle = SessionTitleBox.ActualText;
            }
            catch(Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }


        /// <summary>
        /// Event handler for unsubscribing from events.
        /// This also invokes the action to close this dialog.
        /// </summary>
        private void SessionNotesContent_CloseDialog()
        {
            try
            {
                (SaveSessionNotes as SaveSessionNotesCommand).UpdateSessionTitle -= SessionNotesContent_UpdateSessionTitle;
                (SaveSessionNotes as SaveSessionNotesCommand).CloseDialog -= SessionNotesContent_CloseDialog;
                this.Loaded -= SessionNotesContent_Loaded;

                CloseDialog?.Invoke();
            }
            catch(Exception e)
            {
                // Unlike the other handlers this only logs, so a failure while closing does not
                // relaunch the UI.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
        }


        /// <summary>
        /// This event handler is triggered when user clicks on the 
        /// session notes text field. When clicked, the field will
        /// be checked against placeholder text and if equal, placeholder
        /// text will be deleted making it to empty
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSessionNotesBoxClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (SessionNotesField.Text.Equals(Application.Current.Resources["SessionNotesBoxPlaceholder"].ToString()))
                {
                    // The placeholder is cleared only on its first click; any other text just gets
                    // focus and full opacity.
                    SessionNotesBox.Opacity = 0.9;
                    SessionNotesField.Text = string.Empty;
                    SessionNotesBox.Focus();
                    e.Handled = true;
                }
                else if (!SessionNotesField.Text.Equals(Application.Current.Resources["SessionNotesBoxPlaceholder"].ToString()))
                {
                    SessionNotesBox.Opacity = 0.9;
                    SessionNotesBox.Focus();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }


        /// <summary>
        /// This event handler is triggered when edit button for session
        /// title is clicked. Upon triggering, session title text will be
        /// focused and all the text will be selected for easier editing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditSessionTitle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SessionTitleBox.IsEnabled = true;
                // Widened to 450 while editing, since it starts disabled and sized to the shown
                // title.
                SessionTitleBox.Width = 450d;
                SessionTitleBox.SetFocus();
                SessionTitleBox.SelectAll();
                EditSessionTitle.Visibility = Visibility.Hidden;
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }


        /// <summary>
        /// This event handler is triggered when Save button is clicked.
        /// TextRange is used to fetch all the text present in the
        /// session notes area which will be saved to a local variable
        /// and this variable will be passed to Execute method with
        /// the command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveSessionNotes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops one position before ContentEnd so the trailing paragraph break a
                // FlowDocument always has is not saved with the notes.
                TextRange Range = new TextRange(SessionNotesBox.Document.ContentStart,
                                                 SessionNotesBox.Document.ContentEnd.GetPositionAtOffset(-1,
                                                 LogicalDirection.Backward));
                SessionNotesComment = Range.Text;
                SaveSessionNotes.Execute(SessionNotesComment);
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
