/*
 * Opens the invite-by-email dialog, or brings an already open one to the front, and hands a new
 * dialog the send-invite command this object was built with. This command never opens a second
 * InviteCustomerViaEmail window while one is open.
 */
using ViewerUI.Dialogs;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using System;
using System.Linq;
using WindowsAccess = System.Windows;

namespace ViewerUI.ViewModels.Commands
{
    public class InviteCustomerViaEmailCommand : CommandBase
    {
        /// <summary>
        /// Passed into the constructor of each new InviteCustomerViaEmail dialog.
        /// </summary>
        private readonly CommandBase InviteCustomerViaEmailSendInvite;

        public InviteCustomerViaEmailCommand(CommandBase InviteCustomerViaEmailSendInvite)
        {
            try
            {
                this.InviteCustomerViaEmailSendInvite = InviteCustomerViaEmailSendInvite;
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }//InviteCustomerViaEmailCommand

        #region CommandBase Members

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("InviteCustomerViaEmailCommand clicked");
                if (WindowsAccess.Application.Current.Windows.OfType<InviteCustomerViaEmail>().Any())
                {
                    //Focus Instead of opening New Window
                    WindowsAccess.Application.Current.Windows.OfType<InviteCustomerViaEmail>().First().Activate();
                }//if

                //Open New Window if not already open
                else
                {
                    // The new dialog is owned by the main window, which keeps it above that
                    // window, and Show is non-modal, so Execute returns at once.
                    var InviteCustomerViaEmailDialog = new InviteCustomerViaEmail(InviteCustomerViaEmailSendInvite)
                    {
                        Owner = WindowsAccess.Application.Current.MainWindow
                    };

                    InviteCustomerViaEmailDialog.Show();
                }//else
            }//try
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }//catch
        }

        #endregion CommandBase Members
    }
}
