/*
 * Opens the session-notes window when the license allows it. The LicenseManager reports whether
 * the SessionNotes feature is available and, if not, whether an admin restriction blocks it. If
 * the feature is available, an already open SessionNotes window is brought forward, or a new one
 * owned by the main window is created. That window gets the session details, the save command and
 * the HTTP service. If not, the main view model shows a failure notification whose text and link
 * depend on the restriction's cause.
 */
using System;
using System.Linq;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class SessionNotesCommand : CommandBase
    {
        private readonly SessionDetails SessionDetails;
        private readonly LicenseManager LicenseManager;
        /// <summary>
        /// Passed to the SessionNotes window, which this command does not run itself.
        /// </summary>
        private readonly CommandBase SaveSessionNotes;
        private readonly HttpClientService HttpClientService;

        public SessionNotesCommand(SessionDetails SessionDetails, LicenseManager LicenseManager, CommandBase SaveSessionNotes, HttpClientService HttpClientService)
        {
            try
            {
                this.SessionDetails = SessionDetails;
                this.LicenseManager = LicenseManager;
                this.SaveSessionNotes = SaveSessionNotes;
                this.HttpClientService = HttpClientService;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Formats one of two resource templates. The admin template takes the feature name and
        /// links to the default hyperlink command. The subscription template takes the feature name
        /// and the edition name and links to the plan upgrade.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    String NotificationMessage = String.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(),
                        LicenseManager.GetFeatureName(FeaturesList.SessionNotes));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, NotificationMessage,
                        HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    String NotificationMessage = String.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(),
                        LicenseManager.GetFeatureName(FeaturesList.SessionNotes), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, NotificationMessage,
                        HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Services.Logging.Logger.Info("SessionNotesCommand clicked");
                bool IsFeatureAvailableToDisplay;
                bool IsFeatureRestrictedByAdmin;

                // Both flags are out values from the license check. The admin flag is consulted
                // only when the feature is unavailable.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.SessionNotes, out IsFeatureAvailableToDisplay, out IsFeatureRestrictedByAdmin);

                if (IsFeatureAvailableToDisplay)
                {
                    // At most one notes window is kept. If one exists, the first found is reused
                    // instead of opening another.
                    if (Application.Current.Windows.OfType<SessionNotes>().Any())
                    {
                        SessionNotes OpenedSessionNotes = Application.Current.Windows.OfType<SessionNotes>().First();
                        // Show is called before Activate, so a hidden window becomes visible and
                        // then takes focus.
                        OpenedSessionNotes.Show();
                        OpenedSessionNotes.Activate();
                    }
                    else
                    {
                        // Owner is set to the main window, so the notes window stays tied to the
                        // main window.
                        SessionNotes SessionNotesObj = new SessionNotes(SessionDetails, SaveSessionNotes, HttpClientService)
                        {
                            Owner = Application.Current.MainWindow
                        };
                        SessionNotesObj.Show();
                    }
                }
                else
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
