/*
 * Starts setting up unattended access on the remote agent after a chain of checks. Execute stops
 * at the first failed gate: license feature, control permission, then whether the assist runs as a
 * service. Each failure shows its own notification or dialog. If all pass, an AreYouSure
 * confirmation is reused or created. Confirming yes re-checks the service state and POSTs the
 * agent's OS details, then reports a failure or a waiting message through the main view model. The
 * AreYouSure field is shared between dialog creation and the confirmation handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ViewerUI.Dialogs;
using ViewerUI.Models;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.HttpClient;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class SetupUnattendedAccessCommand : CommandBase
    {
        private readonly HttpClientService HttpClientService;
        private readonly LicenseManager LicenseManager;
        private readonly ViewerPermissions ViewerPermissions;
        private readonly SessionDetails SessionDetails;
        private readonly AgentDetails AgentDetails;
        /// <summary>
        /// Handed to the ControlRestriction dialog when control is not available.
        /// </summary>
        private readonly CommandBase RequestControl;
        /// <summary>
        /// Handed to the AreYouSure dialog when it is created.
        /// </summary>
        private readonly CommandBase UserConfirmedYes;
        /// <summary>
        /// Holds the dialog last created or found. The confirmation handler unsubscribes from
        /// whichever dialog this field holds.
        /// </summary>
        AreYouSure AreYouSure;

        public SetupUnattendedAccessCommand(LicenseManager LicenseManager, HttpClientService HttpClientService, ViewerPermissions ViewerPermissions,
            SessionDetails SessionDetails, AgentDetails AgentDetails, CommandBase RequestControl, CommandBase UserConfirmedYes)
        {
            try
            {
                this.HttpClientService = HttpClientService;
                this.LicenseManager = LicenseManager;
                this.ViewerPermissions = ViewerPermissions;
                this.SessionDetails = SessionDetails;
                this.AgentDetails = AgentDetails;
                this.RequestControl = RequestControl;
                this.UserConfirmedYes = UserConfirmedYes;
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
                Services.Logging.Logger.Info("SetupUnattendedAccessCommand clicked");
                bool IsFeatureAvailableToDisplay;
                bool IsFeatureRestrictedByAdmin;

                // The license gate checks ElevateToAdminMode. A restriction notification is built
                // from the admin flag this call sets.
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.ElevateToAdminMode, out IsFeatureAvailableToDisplay, out IsFeatureRestrictedByAdmin);

                if (!IsFeatureAvailableToDisplay)
                {
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
                    return;
                }

                // Without control permission, the ControlRestriction dialog is shown and setup
                // goes no further.
                if (!ViewerPermissions.CheckIfControlAvailable())
                {
                    ShowControlRestrictionDialog();
                    return;
                }

                // Setup needs the assist to run as a service. Otherwise the user is pointed to
                // elevating to admin mode.
                if (!SessionDetails.IsAssistRunningAsService)
                {
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["NotifyTo.ElevateToAdminMode"].ToString(), HyperlinkID.ElevateToAdminMode);
                    return;
                }

                HandleAreYouSureDialog();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Avoids a second confirmation. An open SetupUnattendedAccess dialog is stored and
        /// activated without a new subscription; otherwise a new one is created.
        /// </summary>
        private void HandleAreYouSureDialog()
        {
            try
            {
                AreYouSure ExistingAreYouSureDialog = FindExistingAreYouSureDialog(Dialogs.AreYouSureDialogType.SetupUnattendedAccess);
                if (ExistingAreYouSureDialog != null)
                {
                    AreYouSure = ExistingAreYouSureDialog;
                    AreYouSure.Activate();
                    return;
                }
                CreateAndShowNewAreYouSureDialog();
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Matches by dialog type, so AreYouSure windows opened for other purposes are ignored. It
        /// returns null when none matches or the lookup throws.
        /// </summary>
        private AreYouSure FindExistingAreYouSureDialog(AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                return Application.Current.Windows.OfType<AreYouSure>().FirstOrDefault(Dialog => Dialog.AreYouSureDialogType == AreYouSureDialogType);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return null;
        }

        /// <summary>
        /// The dialog is created with this type and the UserConfirmedYes command, and is owned by
        /// the main window.
        /// </summary>
        private void CreateAndShowNewAreYouSureDialog()
        {
            try
            {
                AreYouSure = new Dialogs.AreYouSure(AreYouSureDialogType.SetupUnattendedAccess, UserConfirmedYes)
                {
                    Owner = Application.Current.MainWindow
                };
                AreYouSure.Show();
                // The handler is attached after Show. One subscription is added per created
                // dialog.
                AreYouSure.AreYouSureUserConfirmedYes += AreYouSure_AreYouSureUserConfirmedYes;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// The wording logic matches the session-notes restriction. Both templates here are filled
        /// with the Deployment feature name, and the subscription one also gets the edition name.
        /// </summary>
        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    string NotificationMessage = String.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.Deployment));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, NotificationMessage, HyperlinkID.DefaultHyperlinkCommand);
                }
                else
                {
                    string NotificationMessage = String.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.Deployment)
                        , LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, NotificationMessage, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Keeps one ControlRestriction window: the first one open is activated, or a new one is
        /// shown.
        /// </summary>
        private void ShowControlRestrictionDialog()
        {
            try
            {
                if (Application.Current.Windows.OfType<Dialogs.ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<Dialogs.ControlRestriction>().First().Activate();
                }
                else
                {
                    new Dialogs.ControlRestriction(RequestControl)
                    {

                        Owner = Application.Current.MainWindow
                    }.Show();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Reacts only to confirmations of the SetupUnattendedAccess type. It unsubscribes first,
        /// so that dialog cannot start the request a second time.
        /// </summary>
        private void AreYouSure_AreYouSureUserConfirmedYes(object sender, AreYouSureDialogType AreYouSureDialogType)
        {
            try
            {
                if (AreYouSureDialogType == AreYouSureDialogType.SetupUnattendedAccess)
                {
                    AreYouSure.AreYouSureUserConfirmedYes -= AreYouSure_AreYouSureUserConfirmedYes;
                    // The service state is checked again when the user confirms, since time passes
                    // between opening the dialog and answering it.
                    if (SessionDetails.IsAssistRunningAsService)
                    {
                        // Not awaited. Errors in the request are caught inside
                        // SendSetupUnattendedAccessRequest.
                        SendSetupUnattendedAccessRequest();
                    }
                    else
                    {
                        (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["NotifyTo.ElevateToAdminMode"].ToString(), HyperlinkID.ElevateToAdminMode);
                    }
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Builds the JSON body from AgentDetails and POSTs it. A reply equal to the
        /// APIRequestFailed resource gives a failure notification; any other reply gives an info
        /// notification that setup is waiting.
        /// </summary>
        private async Task SendSetupUnattendedAccessRequest()
        {
            try
            {
                Dictionary<String, String> DataDictionary = new Dictionary<String, String>();
                // Both Linux variants are sent as agent_os "linux", with extra arch and Debian
                // fields. Example: AgentOS "linux-arm", architecture "64", IsDebian true gives
                // agent_arch "64bit", isDebian "True", agent_os "linux".
                if (AgentDetails.AgentOS == "linux" || AgentDetails.AgentOS == "linux-arm")
                {

                    // Only "64" and "32" are rewritten with a "bit" suffix. Any other architecture
                    // string is passed through as is.
                    if (AgentDetails.AgentOSArchitecture == "64")
                        DataDictionary.Add("agent_arch", "64bit");
                    else if (AgentDetails.AgentOSArchitecture == "32")
                        DataDictionary.Add("agent_arch", "32bit");
                    else
                        DataDictionary.Add("agent_arch", AgentDetails.AgentOSArchitecture);

                    DataDictionary.Add("isDebian", AgentDetails.IsDebian.ToString());
                    DataDictionary.Add("agent_os", "linux");

                }
                else
                    DataDictionary.Add("agent_os", AgentDetails.AgentOS);

                // Unlike the session-notes save, the reply is not marshalled through the
                // dispatcher; the notifications below run wherever the await resumes.
                String response = await HttpClientService.MakeHttpRequestForNonFileContentType(APIType.SetupURS, null, DataDictionary, ContentType.Json, HttpMethodType.Post);

                if (response.Equals(Application.Current.Resources["APIRequestFailed"].ToString()))
                {
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["SetupUnattendedAccessFailed"].ToString(), HyperlinkID.DefaultHyperlinkCommand);
                    return;
                }
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Info, Application.Current.Resources["SetupUnattendedAccessWaiting"].ToString(), HyperlinkID.DefaultHyperlinkCommand);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
