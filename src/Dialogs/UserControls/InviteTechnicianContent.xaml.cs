/*
 * Collects a technician email address and sends it through an invite command. It stays open after
 * success so the Send button can show an Invited label. The constructor subscribes to three
 * command events (TechnicianInviteInitiated, InvalidEmail, TechnicianInviteFailed), to the email
 * box's KeyUp and TextBoxFocused events, and to its own Unloaded event. Sending by Return or by
 * click disables Send first, and the command's events set the next state: the Invited label, an
 * invalid-address error with live rechecking, or a failure message with Send re-enabled. Any click
 * or keystroke in the box resets the label to Invite and hides a visible failure message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    public partial class InviteTechnicianContent : UserControl
    {
        /// <summary>
        /// Turned on by an invalid address or by Return on a blank box, and turned off after a
        /// successful invite. While it is on, each keystroke outside the Return and blank-Backspace
        /// branches re-runs CheckEmailValidity.
        /// </summary>
        private bool ApplyEmailRegexActively = false;

        #region Properties
        public CommandBase InviteTechnicianSendInvite { get; set; }
        #endregion

        #region Initialization
        public InviteTechnicianContent(CommandBase InviteTechnicianSendInvite)
        {
            try
            {
                InitializeComponent();
                ApplyEmailRegexActively = false;
                // The three subscriptions below cast to InviteTechnicianSendInviteCommand. Any
                // other command type leaves the as-cast null and sends the constructor into its
                // catch.
                this.InviteTechnicianSendInvite = InviteTechnicianSendInvite;
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).TechnicianInviteInitiated += InviteTechnicianSendInvite_TechnicianInviteInitiated;
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).InvalidEmail += InviteTechnicianSendInvite_InvalidEmail;
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).TechnicianInviteFailed += InviteTechnicianSendInvite_TechnicianInviteFailed;
                EmailBox.KeyUp += EmailBox_KeyUp;
                EmailBox.TextBoxFocused += EmailBox_TextBoxFocused;
                // Unloaded is where the command subscriptions and the KeyUp handler added above
                // are released.
                this.Unloaded += InviteTechnicianContent_Unloaded;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Dims the box slightly on focus only while it is still blank.
        /// </summary>
        private void EmailBox_TextBoxFocused()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    EmailBox.Opacity = 0.90;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Success re-enables Send, sets its label to the Invited resource, and turns live
        /// validation off. The label lasts until the next click or keystroke in the box sets it
        /// back to Invite.
        /// </summary>
        private void InviteTechnicianSendInvite_TechnicianInviteInitiated()
        {
            try
            {
                ApplyEmailRegexActively = false;
                SendEmailInvite.IsEnabled = true;
                SendEmailInvite.Content = Application.Current.Resources["Invited"].ToString();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Marks the box invalid, shows the InvalidEmail text and disables Send. Send stays
        /// disabled until a keystroke makes CheckEmailValidity pass.
        /// </summary>
        private void InviteTechnicianSendInvite_InvalidEmail()
        {
            try
            {
                EmailBox.IsInvalidValue = true;
                EmailNotificationMessageBox.Text = Application.Current.Resources["InvalidEmail"].ToString();
                EmailNotificationMessageBox.Visibility = Visibility.Visible;
                SendEmailInvite.IsEnabled = false;
                ApplyEmailRegexActively = true;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// A failed invite re-enables Send so the same address can be sent again, and shows the
        /// TechnicianInviteFailed text. The box itself is not marked invalid.
        /// </summary>
        private void InviteTechnicianSendInvite_TechnicianInviteFailed()
        {
            try
            {
                SendEmailInvite.IsEnabled = true;
                EmailNotificationMessageBox.Text = Application.Current.Resources["TechnicianInviteFailed"].ToString();
                EmailNotificationMessageBox.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        #endregion

        #region Event Handlers
        private void EmailBox_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Every key first restores the Invite label. The message is hidden only when it
                // holds the failure text; the check compares strings, so an invalid-address or
                // empty-box message stays visible.
                SendEmailInvite.Content = Application.Current.Resources["Invite"].ToString();
                if (EmailNotificationMessageBox.Text == Application.Current.Resources["TechnicianInviteFailed"].ToString()) { EmailNotificationMessageBox.Visibility = Visibility.Hidden; }
                // Return sends only when Send is enabled and the box is not blank. Send is then
                // disabled, as on a click, until the invite is initiated or fails.
                if (e.Key == Key.Return && SendEmailInvite.IsEnabled && !string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    SendEmailInvite.IsEnabled = false;
                    InviteTechnicianSendInvite.Execute(EmailBox.ActualText);
                }
                else if (e.Key == Key.Return && string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    // Turning validation on here means later keystrokes recheck the text, so
                    // typing a valid address afterwards re-enables Send.
                    ApplyEmailRegexActively = true;
                    EmailBox.IsInvalidValue = true;
                    SendEmailInvite.IsEnabled = false;
                    EmailNotificationMessageBox.Text = Application.Current.Resources["EmptyEmailBox"].ToString();
                    EmailNotificationMessageBox.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(EmailBox.ActualText) && e.Key == Key.Back)
                {
                    // KeyUp fires after the edit, so a Backspace that deletes the last character
                    // lands here and shows the placeholder again. Validation state and Send are
                    // left unchanged.
                    EmailPlaceholder.Visibility = Visibility.Visible;
                }
                else
                {
                    EmailPlaceholder.Visibility = Visibility.Hidden;
                    if (ApplyEmailRegexActively)
                    {
                        // For example, after an InvalidEmail result, typing the last character of
                        // a valid address makes this true. That unmarks the box, hides the message
                        // and enables Send.
                        if ((InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).CheckEmailValidity(EmailBox.ActualText))
                        {
                            EmailBox.IsInvalidValue = false;
                            SendEmailInvite.IsEnabled = true;
                            EmailNotificationMessageBox.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            EmailBox.IsInvalidValue = true;
                            SendEmailInvite.IsEnabled = false;
                            EmailNotificationMessageBox.Text = Application.Current.Resources["InvalidEmail"].ToString();
                            EmailNotificationMessageBox.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }


        /// <summary>
        /// A click resets the label and the failure message the same way a keystroke does. On a
        /// blank box it also moves focus inside and marks the event handled.
        /// </summary>
        private void HandleEmailBoxClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SendEmailInvite.Content = Application.Current.Resources["Invite"].ToString();
                if (EmailNotificationMessageBox.Text == Application.Current.Resources["TechnicianInviteFailed"].ToString()) { EmailNotificationMessageBox.Visibility = Visibility.Hidden; }
                if (string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    EmailBox.SetFocus();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Send is disabled before Execute so a second click cannot start another invite. It is
        /// re-enabled only by the success or failure events or by a keystroke that passes live
        /// validation.
        /// </summary>
        private void SendEmailInvite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SendEmailInvite.IsEnabled = false;
                InviteTechnicianSendInvite.Execute(EmailBox.ActualText);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Releases the three command subscriptions and the KeyUp handler when the control unloads.
        /// Unlike the other handlers, an exception here is only logged as fatal and is not passed
        /// to the crash handler.
        /// </summary>
        private void InviteTechnicianContent_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).TechnicianInviteInitiated -= InviteTechnicianSendInvite_TechnicianInviteInitiated;
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).InvalidEmail -= InviteTechnicianSendInvite_InvalidEmail;
                (InviteTechnicianSendInvite as InviteTechnicianSendInviteCommand).TechnicianInviteFailed -= InviteTechnicianSendInvite_TechnicianInviteFailed;
                EmailBox.KeyUp -= EmailBox_KeyUp;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }
        #endregion
    }
}
