/*
 * Shows a control restriction notice tied to a RequestControlCommand. The control closes when that
 * command raises CloseControlRestrictionDialog. At that point the handler first detaches itself
 * and then raises CloseDialog for whatever hosts the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels.Commands;

namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for ControlRestrictionContent.xaml
    /// </summary>
    public partial class ControlRestrictionContent : UserControl
    {
        public event Action CloseDialog;
        public CommandBase RequestControl { get; private set; }

        /// <summary>
        /// RequestControl is expected to be a RequestControlCommand and is stored, so the handler
        /// can unsubscribe from the same instance.
        /// </summary>
        public ControlRestrictionContent(CommandBase RequestControl)
        {
            try
            {
                InitializeComponent();
                this.RequestControl = RequestControl;
                (this.RequestControl as RequestControlCommand).CloseControlRestrictionDialog += ControlRestrictionContent_CloseControlRestrictionDialog;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Unsubscribing first means a later raise of the command's event no longer reaches this
        /// control.
        /// </summary>
        private void ControlRestrictionContent_CloseControlRestrictionDialog()
        {
            try
            {
                (RequestControl as RequestControlCommand).CloseControlRestrictionDialog -= ControlRestrictionContent_CloseControlRestrictionDialog;
                // The guard skips the call when no host has subscribed to CloseDialog.
                if (CloseDialog != null)
                {
                    CloseDialog();
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
