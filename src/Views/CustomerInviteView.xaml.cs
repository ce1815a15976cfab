namespace ViewerUI.Views
{
    using ViewerUI.Services.CrashHandler;
    using ViewerUI.ViewModels;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for CustomerInviteView.xaml
    /// </summary>
    public partial class CustomerInviteView : UserControl
    {
        public CustomerInviteView()
        {
            try
            {
                this.InitializeComponent();
                this.DataContextChanged += CustomerInviteView_DataContextChanged;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void CustomerInviteView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Unhooking the old view model before hooking the new one stops a replaced view
                // model from still recolouring this view, and from keeping it alive through its
                // event.
                if (e.OldValue is CustomerInviteViewModel OldViewModel)
                    OldViewModel.SessionExpiryTimerAboutToExpire -= CustomerInviteViewModel_SessionExpiryTimerAboutToExpire;
                if (e.NewValue is CustomerInviteViewModel NewViewModel)
                    NewViewModel.SessionExpiryTimerAboutToExpire += CustomerInviteViewModel_SessionExpiryTimerAboutToExpire;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// The countdown turns red for its last two minutes.
        /// </summary>
        private void CustomerInviteViewModel_SessionExpiryTimerAboutToExpire()
        {
            try
            {
                // Nothing in this view sets the colour back, so once the event has fired the
                // countdown stays red.
                KeyValidTill.Foreground = Brushes.Red;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
