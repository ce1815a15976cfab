/*
 * Collects a customer email address and passes it to an invite command, with live validation that
 * turns on only after the command reports an invalid address. The constructor subscribes to the
 * command's CustomerInviteInitiated and InvalidEmail events and to the email box's KeyUp and
 * TextBoxFocused events. Pressing Return or clicking Send executes the command with the box's
 * ActualText. InvalidEmail marks the box, shows a message and disables Send; after that, each
 * keystroke rechecks the text through the command's CheckEmailValidity. When the invite is
 * initiated, all four subscriptions are removed and CloseDialog is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    public partial class InviteCustomerViaEmailContent : UserControl
    {
        /// <summary>
        /// Off until the command first raises InvalidEmail. Only while it is on does a keystroke
        /// run CheckEmailValidity and update the error display and the Send button.
        /// </summary>
        private bool ApplyEmailRegexActively = false;

        #region Delegate and events
        public event Action CloseDialog;
        #endregion

        #region Properties
        public CommandBase InviteCustomerViaEmailSendInvite { get; set; }
        #endregion

        #region Initialization
        public InviteCustomerViaEmailContent(CommandBase InviteCustomerViaEmailSendInvite)
        {
            try
            {
                InitializeComponent();
                ApplyEmailRegexActively = false;
                // Both subscriptions below cast to InviteCustomerViaEmailSendInviteCommand. A
                // command of any other type makes the as-cast null and sends the constructor into
                // its catch.
                this.InviteCustomerViaEmailSendInvite = InviteCustomerViaEmailSendInvite;
                (InviteCustomerViaEmailSendInvite as InviteCustomerViaEmailSendInviteCommand).CustomerInviteInitiated += InviteCustomerViaEmailSendInvite_CustomerInviteInitiated;
                (InviteCustomerViaEmailSendInvite as InviteCustomerViaEmailSendInviteCommand).InvalidEmail += InviteCustomerViaEmailSendInvite_InvalidEmail;
                EmailBox.KeyUp += EmailBox_KeyUp;
                EmailBox.TextBoxFocused += EmailBox_TextBoxFocused;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Runs when the command reports that the invite started. It detaches from the command and
        /// the email box before raising CloseDialog, so the closed dialog keeps no handlers that
        /// could still fire into it.
        /// </summary>
        private void InviteCustomerViaEmailSendInvite_CustomerInviteInitiated()
        {
            try
            {
                (InviteCustomerViaEmailSendInvite as InviteCustomerViaEmailSendInviteCommand).CustomerInviteInitiated -= InviteCustomerViaEmailSendInvite_CustomerInviteInitiated;
                (InviteCustomerViaEmailSendInvite as InviteCustomerViaEmailSendInviteCommand).InvalidEmail -= InviteCustomerViaEmailSendInvite_InvalidEmail;
                EmailBox.KeyUp -= EmailBox_KeyUp;
                EmailBox.TextBoxFocused -= EmailBox_TextBoxFocused;
                CloseDialog?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Dims the box slightly on focus only while it is still blank. A box that already holds
        /// text keeps its opacity.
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
        /// Called by the command when the address fails its check. It shows the InvalidEmail
        /// resource text, disables Send, and turns on live rechecking so the user can correct the
        /// address by typing.
        /// </summary>
        private void InviteCustomerViaEmailSendInvite_InvalidEmail()
        {
            try
            {
                EmailBox.IsInvalidValue = true;
                InvalidEmailMessageBox.Text = Application.Current.Resources["InvalidEmail"].ToString();
                SendEmailInvite.IsEnabled = false;
                InvalidEmailMessageBox.Visibility = Visibility.Visible;
                ApplyEmailRegexActively = true;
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
                // Branches are tested in order. Return with Send enabled and text present sends
                // the invite. Return on blank text shows the EmptyEmailBox message. Backspace on a
                // blank box does nothing. Any other key hides the placeholder and, once validation
                // is active, rechecks the text.
                if(e.Key == Key.Return && SendEmailInvite.IsEnabled && !string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    InviteCustomerViaEmailSendInvite.Execute(EmailBox.ActualText);
                }
                else if (e.Key == Key.Return && string.IsNullOrWhiteSpace(EmailBox.ActualText))
                {
                    EmailBox.IsInvalidValue = true;
                    InvalidEmailMessageBox.Text = Application.Current.Resources["EmptyEmailBox"].ToString();
                    SendEmailInvite.IsEnabled = false;
                    InvalidEmailMessageBox.Visibility = Visibility.Visible;
                }
                else if(string.IsNullOrWhiteSpace(EmailBox.ActualText) && e.Key == Key.Back)
                {
                    // Backspace on a box that is already blank leaves the placeholder, the error
                    // and the Send state as they are.
                    return;
                }
                else
                {
                    EmailPlaceholder.Visibility = Visibility.Hidden;
                    if(ApplyEmailRegexActively)
                    {
                        // The command's CheckEmailValidity decides whether the address is valid;
                        // this control only reflects the result. For example, after an invalid
                        // send, typing a valid address clears the error and re-enables Send.
                        if ((InviteCustomerViaEmailSendInvite as InviteCustomerViaEmailSendInviteCommand).CheckEmailValidity(EmailBox.ActualText))
                        {
                            EmailBox.IsInvalidValue = false;
                            SendEmailInvite.IsEnabled = true;
                            InvalidEmailMessageBox.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            EmailBox.IsInvalidValue = true;
                            InvalidEmailMessageBox.Text = Application.Current.Resources["InvalidEmail"].ToString();
                            SendEmailInvite.IsEnabled = false;
                            InvalidEmailMessageBox.Visibility = Visibility.Visible;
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
        /// Clicking a blank box moves focus into it and marks the event handled so it routes no
        /// further. A box with text keeps its normal click behaviour.
        /// </summary>
        private void HandleEmailBoxClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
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
        /// Sends ActualText through the command; the null-conditional skips the call when no
        /// command is set. The command's events, not this handler, decide whether the dialog closes
        /// or shows an error.
        /// </summary>
        private void SendEmailInvite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                (InviteCustomerViaEmailSendInvite)?.Execute(EmailBox.ActualText);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        #endregion
    }
}
