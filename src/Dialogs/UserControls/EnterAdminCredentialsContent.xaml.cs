/*
 * Runs a dialog where the user types administrator credentials or picks saved ones, then sends
 * them to an agent for elevation. The constructor subscribes to events on three commands and to
 * the main view model's result event. Picking from the credential manager makes the command
 * deliver a JSON payload, which is parsed into a dictionary of credentials keyed by ID, a menu of
 * their names and a public key used when sending stored encrypted values. Apply either resends a
 * picked credential or hands the typed text to the apply command, whose ApplyingCredentials event
 * dims the dialog. The result event then closes the dialog, saving typed credentials if asked, or
 * restores it; closing detaches every subscription first, and every handler sends exceptions to
 * the crash handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using ViewerControlLibrary;
using ViewerUI.Services;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.Services.RegistryHandler;
using ViewerUI.ViewModels;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for EnterAdminCredentialsContent.xaml
    /// </summary>
    public partial class EnterAdminCredentialsContent : UserControl
    {
        internal EnterAdminCredentials EnterAdminCredentials { get; set; }
        /// <summary>
        /// Opened by LearnMoreHyperlink_Click through the shell, so the system's default handler
        /// for the address shows it.
        /// </summary>
        private const string LearnMoreLink = "https://help.example/elevate-to-admin";

        /// <summary>
        /// The three command arguments are cast to their concrete command types to reach their
        /// events, so they must be of those types; any exception thrown while building or
        /// subscribing goes to the crash handler with the relaunch argument.
        /// </summary>
        public EnterAdminCredentialsContent(bool CanShowChooseFromCredentialManager, CommandBase ChooseFromCredentialManager, CommandBase ApplyCredentials, CommandBase PromptAtCustomerEnd)
        {
            try
            {
                InitializeComponent();
                this.CanShowChooseFromCredentialManager = CanShowChooseFromCredentialManager;
                // The choose-from-credential-manager button takes no layout space at all when the
                // caller does not allow it.
                ChooseFromCredentialManagerButton.Visibility = CanShowChooseFromCredentialManager ? Visibility.Visible : Visibility.Collapsed;
                IsCredentialsProvidedFromCredentialManager = false;
                this.ChooseFromCredentialManager = ChooseFromCredentialManager;
                this.ApplyCredentials = ApplyCredentials;
                this.PromptAtCustomerEnd = PromptAtCustomerEnd;
                // Events on the inner text boxes are wired in the Loaded handler rather than here.
                Loaded += EnterAdminCredentialsContent_Loaded;
                (this.ChooseFromCredentialManager as ChooseCredentialsFromCredentialManagerCommand).ParseCredentialDetails += ChooseFromCredentialManager_ParseCredentialDetails;
                (this.ApplyCredentials as ApplyCredentialsCommand).ApplyingCredentials += ApplyCredentials_ApplyingCredentials;
                (this.PromptAtCustomerEnd as PromptAtCustomerEndCommand).CloseDialog += PromptAtCustomerEnd_CloseDialog;
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyEnterAdminCredentialsResult += MainViewModel_NotifyEnterAdminCredentialsResult;
                // Starts empty and only grows: ParseIndividualCredential adds to it,
                // HeaderOnlyMenuItem_Click reads from it, and its count decides whether the search
                // box is shown.
                CredentialsInCredentialManager = new Dictionary<string, JObject>();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Runs when the control is loaded; it masks the password and attaches the text and focus
        /// handlers of the inner boxes.
        /// </summary>
        private void EnterAdminCredentialsContent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password starts masked, which is the state ShowOrHidePasswordButton_Click
                // expects when it shows the reveal icon.
                PasswordBox.HideText = true;
                ChooseCredentialsSearchBox.MyTextUpdated += ChooseCredentialsSearchBox_MyTextUpdated;
                ChooseCredentialsSearchBox.TextBoxFocused += ChooseCredentialsSearchBox_TextBoxFocused;
                UserNameBox.MyTextUpdated += UserNameBox_MyTextUpdated;
                PasswordBox.MyTextUpdated += PasswordBox_MyTextUpdated;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Hides the search placeholder once the search box has focus; the placeholder shows again
        /// only when a later payload has more than three credentials.
        /// </summary>
        private void ChooseCredentialsSearchBox_TextBoxFocused()
        {
            try
            {
                ChooseCredentialsSearchBoxPlaceHolder.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Any edit of the user name drops the picked-credential state, so the next Apply sends the
        /// typed text through SetCredentialNameAndPassword instead of resending the stored
        /// credential, and it clears the red invalid marking.
        /// </summary>
        private void UserNameBox_MyTextUpdated()
        {
            try
            {
                UserNamePlaceholder.Text = string.Empty;
                UserNameBox.IsInvalidValue = false;
                IsCredentialsProvidedFromCredentialManager = false;
                ChooseCredentialsPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Same as the user name handler: an edit clears the invalid marking and the
        /// picked-credential flag, and closes the credential popup.
        /// </summary>
        private void PasswordBox_MyTextUpdated()
        {
            try
            {
                PasswordPlaceholder.Text = string.Empty;
                PasswordBox.IsInvalidValue = false;
                IsCredentialsProvidedFromCredentialManager = false;
                ChooseCredentialsPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Filters the saved-credential menu as the user types. With an empty search every saved
        /// entry is shown again; otherwise an entry stays visible only if its header starts with
        /// the search text. When the menu holds nothing but the no-saved-credentials item, that
        /// item is shown instead.
        /// </summary>
        private void ChooseCredentialsSearchBox_MyTextUpdated()
        {
            try
            {
                string SearchText = ChooseCredentialsSearchBox.ActualText;
                if (string.IsNullOrEmpty(SearchText))
                {
                    // More than one item means at least one saved credential besides the
                    // no-saved-credentials item, which is itself one of the menu's items.
                    if (ChooseCredentialsMenu.Items.Count > 1)
                    {
                        foreach (HeaderOnlyMenuItem Item in ChooseCredentialsMenu.Items)
                        {
                            // The no-saved-credentials item keeps its current visibility;
                            // ParseCredentials has already collapsed it once credentials arrived.
                            if (!Item.Name.Equals("NoSavedCredentialsMenuItem"))
                            {
                                Item.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else
                    {
                        NoSavedCredentialsMenuItem.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (ChooseCredentialsMenu.Items.Count > 1)
                    {
                        foreach (HeaderOnlyMenuItem Item in ChooseCredentialsMenu.Items)
                        {
                            // The match is a case-insensitive prefix test: "ad" keeps "Admin" and
                            // "ADMIN-2" visible but collapses "Sysadmin" and "Backup".
                            if (!Item.Name.Equals("NoSavedCredentialsMenuItem") && Item.Header.ToString().StartsWith(SearchText, StringComparison.OrdinalIgnoreCase))
                            {
                                Item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                Item.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        NoSavedCredentialsMenuItem.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Handles the elevation result from the main view model. Success may save the credentials
        /// and then closes the dialog; failure undoes the dimmed applying state so the user can try
        /// again.
        /// </summary>
        private void MainViewModel_NotifyEnterAdminCredentialsResult(object sender, bool EnterAdminCredentialsResult)
        {
            try
            {
                if (EnterAdminCredentialsResult)
                {
                    // Only typed credentials are saved when the box is checked; a picked
                    // credential is already in the credential manager.
                    if (!IsCredentialsProvidedFromCredentialManager)
                    {
                        if (SaveCredentialsCheckBox.IsChecked == true)
                        {
                            (ApplyCredentials as ApplyCredentialsCommand).SaveCredentialsToCredentialManager();
                        }
                    }
                    // Closing also unsubscribes the command events and this result handler, so
                    // later results do not reach this instance.
                    RaiseCloseDialog();
                }
                else
                {
                    // Reverses ApplyCredentials_ApplyingCredentials: brings the streamer view
                    // back, restores the Apply label, and re-enables the dialog at full opacity.
                    // The error text itself is set by UpdateElevationFailureErrorMessage.
                    ShowStreamerView?.Invoke();
                    this.Apply.Content = Application.Current.Resources["Apply"].ToString();
                    DialogBorder.IsEnabled = true;
                    DialogBorder.Opacity = 1;
                    UserNameBox.SetFocus();
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Fills the form from a saved credential and sends that credential's stored encrypted
        /// fields to the agent right away, without waiting for Apply.
        /// </summary>
        private void HeaderOnlyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is HeaderOnlyMenuItem Item)
                {
                    // Item names are built as "Name_" plus the credential ID, so an item named
                    // Name_42 looks up key 42 in the dictionary.
                    string ItemTag = Item.Name.Split('_')[1];
                    if (CredentialsInCredentialManager.TryGetValue(ItemTag, out JObject CredentialDetails))
                    {
                        UserNamePlaceholder.Text = string.Empty;
                        PasswordPlaceholder.Text = string.Empty;
                        UserNameBox.ClearText();
                        PasswordBox.ClearText();
                        // The plain-text user name is only for display; the agent receives the
                        // separate user_name field along with domain_name and password.
                        UserNameBox.SetText(CredentialDetails["username_plain_text"].ToObject<string>());
                        // The real password is never put in the box; a fixed mask is shown so the
                        // empty-field check in ApplyCredentials_Click passes. The stored, already
                        // encrypted values go to the agent directly below.
                        PasswordBox.SetText("**********");
                        // Closing the popup also triggers ChooseCredentialsPopup_Closed, which
                        // clears the search text.
                        ChooseCredentialsPopup.IsOpen = false;
                        (ApplyCredentials as ApplyCredentialsCommand).SendEncryptedCredentialsToAgent(CredentialDetails["domain_name"].ToObject<string>(), CredentialDetails["user_name"].ToObject<string>(), CredentialDetails["password"].ToObject<string>(), ViewerPublicKey);
                        // Set after sending so that a successful result does not save these
                        // credentials to the credential manager a second time. Typing in either
                        // box clears it.
                        IsCredentialsProvidedFromCredentialManager = true;
                        // Kept so that ApplyCredentials_Click can send the same stored fields
                        // again while the mask is still in the password box.
                        PickedCredentialDetails = CredentialDetails;
                    }
                    else
                    {
                        // A name with no matching dictionary entry leaves the form untouched and
                        // is only logged.
                        Logger.Error($"Credential details not available in CredentialsInCredentialManager for {ItemTag}", nameof(HeaderOnlyMenuItem_Click));
                    }                    
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Adds one clickable menu entry per saved credential. The "Name_" prefix in its name is
        /// what HeaderOnlyMenuItem_Click splits off to recover the dictionary key.
        /// </summary>
        private void PopulateChooseCredentialsMenu(string CredentialID, string CredentialName)
        {
            try
            {
                HeaderOnlyMenuItem Item = new HeaderOnlyMenuItem();
                Item.Name = $"Name_{CredentialID}";
                Item.Header = CredentialName;
                Item.Width = 450;
                Item.Click += HeaderOnlyMenuItem_Click;
                ChooseCredentialsMenu.Items.Add(Item);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Receives the credential manager payload as a JSON string. Text that is not valid JSON
        /// throws during parsing and goes to the crash handler before the popup opens.
        /// </summary>
        private void ChooseFromCredentialManager_ParseCredentialDetails(object sender, string CredentialDetails)
        {
            try
            {
                ParseChooseFromCredentialManagerResponse(JObject.Parse(CredentialDetails));
                ChooseCredentialsPopup.IsOpen = true;
                // The count covers every credential gathered so far: four saved credentials show
                // the search box and its placeholder, while three or fewer hide both.
                if (CredentialsInCredentialManager.Count > 3)
                {
                    ChooseCredentialsSearchBox.Visibility = Visibility.Visible;
                    ChooseCredentialsSearchBoxPlaceHolder.Visibility = Visibility.Visible;
                }
                else
                {
                    ChooseCredentialsSearchBox.Visibility = Visibility.Collapsed;
                    ChooseCredentialsSearchBoxPlaceHolder.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Puts the dialog into its applying state: the button shows the "Applying" resource text,
        /// input is disabled and dimmed to 0.6 opacity, and listeners are asked to hide the
        /// streamer view.
        /// </summary>
        private void ApplyCredentials_ApplyingCredentials()
        {
            try
            {
                this.Apply.Content = Application.Current.Resources["Applying"].ToString();
                DialogBorder.IsEnabled = false;
                DialogBorder.Opacity = 0.6;
                HideStreamerView?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Closes through RaiseCloseDialog, so the customer-end prompt path also detaches every
        /// subscription.
        /// </summary>
        private void PromptAtCustomerEnd_CloseDialog()
        {
            try
            {
                RaiseCloseDialog();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Clears earlier errors and any leftover search text, then asks the command for saved
        /// credentials, passing this control as the command parameter. The popup opens at once, and
        /// the payload handler opens it again when the data arrives.
        /// </summary>
        private void ChooseFromCredentialManagerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ErrorBox.Visibility = Visibility.Collapsed;
                UserNameBox.IsInvalidValue = false;
                PasswordBox.IsInvalidValue = false;
                ChooseCredentialsSearchBox.ClearText();
                ChooseFromCredentialManager.Execute(this);
                ChooseCredentialsPopup.IsOpen = true;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void PromptAtCustomerEnd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PromptAtCustomerEnd.Execute(this);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Besides focusing the box, shows the choose-credentials guide on the first click only. A
        /// missing registry value under the current user means the guide has not been shown; the
        /// value is written as a DWORD and the guide closes itself after 5000 ms. Later clicks read
        /// a non-null value and skip the guide.
        /// </summary>
        private void UserNameBox_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            try
            {
                UserNameBox.SetFocus();
                RegistryHandler RegClient = new RegistryHandler("SOFTWARE\\Evdeza Assist\\NativeViewer", HKEY_MODES.HKEY_CURRENT_USER);
                object IsChooseCredentialsGuideSeenAlready = null;
                RegClient.GetDataFromRegistry("IsElevateToAdminModeChooseCredentialsGuideSeenAlready", out IsChooseCredentialsGuideSeenAlready);
                if (IsChooseCredentialsGuideSeenAlready == null)
                {
                    object RegistryValue = true;
                    RegClient.SetDataIntoRegistry("IsElevateToAdminModeChooseCredentialsGuideSeenAlready", RegistryValue, Microsoft.Win32.RegistryValueKind.DWord);
                    ChooseCredentialsGuide.IsOpen = true;
                    // The task is discarded on purpose; CloseChooseCredentialsGuide catches its
                    // own exceptions.
                    _ = CloseChooseCredentialsGuide(5000);
                }
                // Marking the event handled stops the default mouse-down processing after focus
                // has been set explicitly.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The await resumes on the UI thread's synchronization context, so setting the popup's
        /// IsOpen after the delay happens on the dispatcher thread.
        /// </summary>
        private async Task CloseChooseCredentialsGuide(int TimeInMilliseconds)
        {
            try
            {
                await Task.Delay(TimeInMilliseconds);
                ChooseCredentialsGuide.IsOpen = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void PasswordBox_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            try
            {
                PasswordBox.SetFocus();
                // Focus is set explicitly and the click marked handled, the same pattern as the
                // user name box.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Validates and submits the form. Whitespace-only text counts as empty, and each field is
        /// marked on its own: a filled user name with a password of " " marks only the password. A
        /// picked credential is resent as stored; otherwise the typed pair goes to the apply
        /// command.
        /// </summary>
        private void ApplyCredentials_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks if the credentials are empty
                if (string.IsNullOrWhiteSpace(UserNameBox.ActualText) || string.IsNullOrWhiteSpace(PasswordBox.ActualText))
                {
                    ErrorBox.Visibility = Visibility.Visible;
                    TroubleshootElevateToAdminMode.Text = Application.Current.Resources["EmptyCredentials"].ToString();
                    TroubleshootElevateToAdminMode.Visibility = Visibility.Visible;
                    if (string.IsNullOrWhiteSpace(UserNameBox.ActualText))
                    {
                        UserNameBox.IsInvalidValue = true;
                    }
                    if (string.IsNullOrWhiteSpace(PasswordBox.ActualText))
                    {
                        PasswordBox.IsInvalidValue = true;
                    }
                    return;
                }
                // Reaching here means both fields have text, so any earlier error box is hidden.
                ErrorBox.Visibility = Visibility.Collapsed;
                // The password box holds only the mask of a picked credential, so that credential
                // is sent again as stored.
                if (IsCredentialsProvidedFromCredentialManager)
                {
                    (ApplyCredentials as ApplyCredentialsCommand).SendEncryptedCredentialsToAgent(PickedCredentialDetails["domain_name"].ToObject<string>(), PickedCredentialDetails["user_name"].ToObject<string>(), PickedCredentialDetails["password"].ToObject<string>(), ViewerPublicKey);
                    // Returning here keeps the mask text from being sent as a password through
                    // SetCredentialNameAndPassword.
                    return;
                }
                (ApplyCredentials as ApplyCredentialsCommand).SetCredentialNameAndPassword(UserNameBox.ActualText, PasswordBox.ActualText);
                // The name and password are handed to the command before Execute is called, with
                // this control as the parameter.
                ApplyCredentials.Execute(this);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void LearnMoreHyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute is set so the address is passed to the shell, which opens it in
                // the default handler rather than starting it as an executable.
                Process.Start(new ProcessStartInfo(LearnMoreLink) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Detaches from the three commands and the result event before raising CloseDialog, so
        /// they no longer call back into this closed control.
        /// </summary>
        private void RaiseCloseDialog()
        {
            try
            {
                (ChooseFromCredentialManager as ChooseCredentialsFromCredentialManagerCommand).ParseCredentialDetails -= ChooseFromCredentialManager_ParseCredentialDetails;
                (ApplyCredentials as ApplyCredentialsCommand).ApplyingCredentials -= ApplyCredentials_ApplyingCredentials;
                (PromptAtCustomerEnd as PromptAtCustomerEndCommand).CloseDialog -= PromptAtCustomerEnd_CloseDialog;
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyEnterAdminCredentialsResult -= MainViewModel_NotifyEnterAdminCredentialsResult;
                // Raised last, after all four subscriptions have been removed.
                this.CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Toggles the password mask. The button always offers the opposite action: while text is
        /// hidden it switches to showing it and displays the hide icon and tooltip, and the
        /// reverse.
        /// </summary>
        private void ShowOrHidePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PasswordBox.HideText)
                {
                    ShowOrHidePasswordButton.Content = Application.Current.Resources["HideTextDrawingImage"] as DrawingImage;
                    ShowOrHidePasswordButton.ToolTip = Application.Current.Resources["HidePassword"].ToString();
                    PasswordBox.HideText = false;
                }
                else
                {

                    ShowOrHidePasswordButton.Content = Application.Current.Resources["ShowHiddenTextDrawingImage"] as DrawingImage;
                    ShowOrHidePasswordButton.ToolTip = Application.Current.Resources["ShowPassword"].ToString();
                    PasswordBox.HideText = true;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Shows an elevation failure message in the error box. Only a message exactly equal to the
        /// user-name-or-password-incorrect resource marks both fields as invalid; any other message
        /// leaves the field markings as they are.
        /// </summary>
        public void UpdateElevationFailureErrorMessage(string Message)
        {
            try
            {
                ErrorBox.Visibility = Visibility.Visible;
                TroubleshootElevateToAdminMode.Text = Message;
                TroubleshootElevateToAdminMode.Visibility = Visibility.Visible;
                if (Message.Equals(Application.Current.Resources["UserNameOrPasswordIsIncorrect"] as string))
                {
                    UserNameBox.IsInvalidValue = true;
                    PasswordBox.IsInvalidValue = true;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Focuses the search box explicitly and marks the click handled, as the other input boxes
        /// do.
        /// </summary>
        private void ChooseCredentialsSearchBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ChooseCredentialsSearchBox.SetFocus();
                e.Handled = true;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Clearing the search text on close means the next time the popup opens, it starts with an
        /// empty search box.
        /// </summary>
        private void ChooseCredentialsPopup_Closed(object sender, EventArgs e)
        {
            try
            {
                ChooseCredentialsSearchBox.ClearText();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Shows only the saved entries whose header starts with the given text, ignoring case. The
        /// no-saved-credentials item is always collapsed, and an empty search text matches every
        /// saved entry because every string starts with the empty string.
        /// </summary>
        private void UpdateCredentialVisibilityBasedOnSearchText(string SearchText)
        {
            try
            {
                foreach (HeaderOnlyMenuItem Item in ChooseCredentialsMenu.Items)
                {
                    if (!Item.Name.Equals("NoSavedCredentialsMenuItem") && Item.Header.ToString().StartsWith(SearchText, StringComparison.OrdinalIgnoreCase))
                    {
                        Item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Expects an object shaped like {"representation": {"credentials": [...], "public_key":
        /// "..."}}. Without "representation" nothing changes; otherwise credentials are read before
        /// the public key.
        /// </summary>
        private void ParseChooseFromCredentialManagerResponse(JObject ParsedMessage)
        {
            try
            {
                if (!ParsedMessage.ContainsKey("representation"))
                {
                    return;
                }
                JObject Representation = ParsedMessage["representation"].ToObject<JObject>();
                ParseCredentials(Representation);
                ParsePublicKey(Representation);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ParseCredentials(JObject Representation)
        {
            try
            {
                if (!Representation.ContainsKey("credentials"))
                {
                    return;
                }
                // A "credentials" value that is not an array fails the conversion and goes to the
                // crash handler.
                JArray CredentialsArray = Representation["credentials"].ToObject<JArray>();
                // An empty array leaves the no-saved-credentials item as it was.
                if (CredentialsArray.Count == 0)
                {
                    return;
                }
                NoSavedCredentialsMenuItem.Visibility = Visibility.Collapsed;
                // OfType skips array entries that are not JSON objects instead of failing on them.
                foreach (JObject Credential in CredentialsArray.OfType<JObject>())
                {
                    ParseIndividualCredential(Credential);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ParseIndividualCredential(JObject Credentials)
        {
            try
            {
                if (!Credentials.ContainsKey("credential_id"))
                {
                    Logger.Error("There is no credential_name in Credentials");
                    return;
                }
                // Duplicate IDs are skipped, so opening the popup again with the same credentials
                // adds no second menu entry and keeps the first details stored under that ID.
                string CredentialID = Credentials["credential_id"].ToObject<string>();
                if (CredentialsInCredentialManager.ContainsKey(CredentialID))
                {
                    return;
                }
                else
                {
                    CredentialsInCredentialManager.Add(CredentialID, Credentials);
                }
                PopulateChooseCredentialsMenu(CredentialID, Credentials["credential_name"].ToObject<string>());
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Stores the key that is sent with every SendEncryptedCredentialsToAgent call; a payload
        /// without "public_key" keeps whatever key was stored before.
        /// </summary>
        private void ParsePublicKey(JObject Representation)
        {
            try
            {
                if (!Representation.ContainsKey("public_key"))
                {
                    Logger.Error("public_key not available in Representation of CredentialDetails");
                    return;
                }
                ViewerPublicKey = Representation["public_key"].ToObject<string>();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        /// <summary>
        /// Raised only by RaiseCloseDialog, after the subscriptions have been removed.
        /// </summary>
        public event Action CloseDialog;
        /// <summary>
        /// Raised when elevation fails, to bring back the view hidden while applying.
        /// </summary>
        public event Action ShowStreamerView;
        /// <summary>
        /// Raised when the apply command reports it is applying credentials.
        /// </summary>
        public event Action HideStreamerView;
        /// <summary>
        /// Keyed by credential_id; each value is the whole credential object, whose domain_name,
        /// user_name, password and username_plain_text fields are read when an entry is picked.
        /// </summary>
        public Dictionary<string, JObject> CredentialsInCredentialManager { get; set; }
        public bool CanShowChooseFromCredentialManager { get; set; }
        /// <summary>
        /// Null until a payload with "public_key" has been parsed.
        /// </summary>
        private string ViewerPublicKey { get; set; }
        private CommandBase ChooseFromCredentialManager { get; set; }
        private CommandBase ApplyCredentials { get; set; }
        private CommandBase PromptAtCustomerEnd { get; set; }

        //Indicates if the elevate credentials for agent are provided from credentials in credential manager
        private bool IsCredentialsProvidedFromCredentialManager { get; set; }
        //The credential picked from the credential manager, which Apply sends again while it is shown
        private JObject PickedCredentialDetails { get; set; }
    }
}
