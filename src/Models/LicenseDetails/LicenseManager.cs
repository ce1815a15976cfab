/*
 * Turns a subscription-details JSON message from the rendering engine message processor into a
 * per-feature availability map, edition and session facts, and reports them to the UI through bool
 * events. The constructor subscribes to the processor and seeds a three-state availability map.
 * When the message arrives it is parsed once and split across four thread-pool tasks; the last
 * task applies the licence's feature list and then the admin permission list, in that order.
 * Client identifiers and the URS flag are written into the shared SessionDetails object along the
 * way. Callers then query the map, or call UpdateUIBasedOnLicense to push one visibility flag per
 * feature to subscribers.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using System.Threading.Tasks;

namespace ViewerUI.Models.LicenseDetails
{
    /// <summary>
    /// State is built up by one subscription-details message. Until that message has been handled,
    /// the map holds only the seed values from InitFeatureAvailabilityDictionary, and EditionType
    /// holds its enum default. Every method catches its own exceptions and passes them to the crash
    /// handler with RelaunchNewUI, except the unsubscribe handler, which only logs.
    /// </summary>
    public class LicenseManager
    {
        #region Constructor

        /// <summary>
        /// Both handlers are attached here, so the instance starts reacting to processor messages
        /// as soon as it is built and keeps doing so until the processor raises
        /// UnsubscribeAllEvents. A null processor makes the first subscription line throw, and that
        /// exception goes to the crash handler like any other.
        /// </summary>
        public LicenseManager(SessionDetails SessionDetails, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.SessionDetails = SessionDetails;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.RenderingEngineMsgsProcessor.ParseSubscriptionDetails += RenderingEngineMsgsProcessor_ParseSubscriptionDetails;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                InitFeatureAvailabilityDictionary();

            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Each UpdateCanIShow event carries the CanIShowThisFeature result for one feature and is
        /// raised only from UpdateUIBasedOnLicense, on the caller's thread.
        /// </summary>
        public event EventHandler<bool> UpdateCanIShowInviteTechnician;
        public event EventHandler<bool> UpdateCanIShowElevateToAdminMode;
        public event EventHandler<bool> UpdateCanIShowSendCtrlAltDelete;
        public event EventHandler<bool> UpdateCanIShowDisableInput;
        public event EventHandler<bool> UpdateCanIShowBlackenScreen;
        public event EventHandler<bool> UpdateCanIShowSendClipboardKeystrokes;
        public event EventHandler<bool> UpdateCanIShowRemoteControl;
        public event EventHandler<bool> UpdateCanIShowScreenshot;
        public event EventHandler<bool> UpdateCanIShowRemotePrint;
        public event EventHandler<bool> UpdateCanIShowPowerOptions;
        public event EventHandler<bool> UpdateCanIShowFileTransfer;
        public event EventHandler<bool> UpdateCanIShowChat;
        public event EventHandler<bool> UpdateCanIShowSessionNotes;
        public event EventHandler<bool> UpdateCanIShowChooseMonitor;
        public event EventHandler<bool> UpdateCanIShowShareMyScreen;
        public event EventHandler<bool> UpdateCanIShowSetupUnattendedAccess;
        /// <summary>
        /// Unlike the events above, this one is raised while the message is being parsed, from a
        /// thread-pool task started by the ParseSubscriptionDetails handler, so subscribers that
        /// touch UI objects must marshal themselves.
        /// </summary>
        public event EventHandler<bool> UpdateIsViewOnlyAccess;


        #endregion

        #region Variables & Constants

        /// <summary>
        /// Shared session object that this class both writes (Zsoid, ClientID, TechnicianEmail,
        /// Zuid, IsSessionURS, IsAssistRunningAsService) and reads (IsSessionURS, which decides
        /// which licence block is used and whether SwapScreen is shown).
        /// </summary>
        private readonly SessionDetails SessionDetails;

        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        /// <summary>
        /// Written from the top-level license_type field. A value other than TRIAL or LICENSED is
        /// logged and leaves the previous value in place.
        /// </summary>
        private LicenseType LicenseType { get; set; }
        /// <summary>
        /// Written from the edition field of whichever licence block the session kind selects, and
        /// read back only by GetEditionName.
        /// </summary>
        private EditionType EditionType { get; set; }

        /// <summary>
        /// Holds one entry for every FeaturesList value, in one of three states.
        /// NotAvailableInEdition means the licence lacks the feature. RestrictedByAdmin means the
        /// licence has it but permissions have not granted it. Available means it may be used. The
        /// licence pass and the admin pass both write here, in that order.
        /// </summary>
        private readonly Dictionary<FeaturesList, FeatureAvailability> FeatureAvailabilityDictionary = new Dictionary<FeaturesList, FeatureAvailability>();

        /// <summary>
        /// JSON keys of the subscription message. "features" is looked up both inside the
        /// permissions object and inside the chosen licence block.
        /// </summary>
        private const string Permissions = "permissions";
        private const string Features = "features";
        private const string Module = "module";
        private const string Edition = "edition";
        /// <summary>
        /// Exactly one of these two blocks is read per message: remote_access_license when
        /// IsSessionURS is true, remote_support_license otherwise.
        /// </summary>
        private const string RemoteAccessLicense = "remote_access_license";
        private const string RemoteSupportLicense = "remote_support_license";

        #endregion

        #region Private Methods

        /// <summary>
        /// Seeds the map so that every later indexer read finds a key. A feature that neither the
        /// licence list nor the permission list mentions keeps its seed value.
        /// </summary>
        private void InitFeatureAvailabilityDictionary()
        {
            try
            {
                foreach (FeaturesList Feature in Enum.GetValues(typeof(FeaturesList)))
                {
                    // Add rather than the indexer, so a second call would throw on duplicate keys;
                    // the constructor is the only caller.
                    FeatureAvailabilityDictionary.Add(Feature, FeatureAvailability.NotAvailableInEdition);
                }
                // No licence feature string maps to ElevateToAdminMode, so it starts one step
                // further on. Only the SERVICE_MODE permission or a URS session raises it to
                // Available.
                FeatureAvailabilityDictionary[FeaturesList.ElevateToAdminMode] = FeatureAvailability.RestrictedByAdmin;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Runs after ParseLicenseEditionAndFeaturesByModule inside the same task. That ordering
        /// lets admin grants overwrite the RestrictedByAdmin values the licence pass has just
        /// written.
        /// </summary>
        private void ProcessPermissions(JObject ParsedMessage)
        {
            try
            {
                // Written as LicenseManager.Permissions because the local variable declared below
                // has the same name as the constant and would otherwise hide it.
                if (!ParsedMessage.ContainsKey(LicenseManager.Permissions))
                {
                    Logger.Error("Couldn't find permissions in SubscriptionDetails", nameof(ProcessPermissions));
                    return;
                }
                // Converting to JObject throws if "permissions" holds something other than an
                // object. The catch then routes the exception to the crash handler and no
                // permission is applied.
                JObject Permissions = ParsedMessage[LicenseManager.Permissions].ToObject<JObject>();

                if (Permissions.ContainsKey(Features))
                {
                    // Missing features only log; the map keeps the licence-pass values.
                    // ElevateToAdminMode then stays RestrictedByAdmin even for a URS session,
                    // because the URS override sits in the method that is never called.
                    UpdateFeaturesAvailabilityBasedOnAdminPermissions(Permissions[Features].ToObject<string[]>());
                }
                else
                {
                    Logger.Error("Couldn't find features in permissions of SubscriptionDetails", nameof(ProcessPermissions));
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// The permissions.module string decides whether this is a URS session, and that flag picks
        /// the licence block. Module is therefore read first: the URS check two statements below
        /// depends on the value it writes.
        /// </summary>
        private void ParseLicenseEditionAndFeaturesByModule(JObject ParsedMessage)
        {
            try
            {
                // Both conditions are needed. Without the first, indexing a missing "permissions"
                // key would return null and the ToObject call would throw.
                if (!ParsedMessage.ContainsKey(Permissions) || !ParsedMessage[Permissions].ToObject<JObject>().ContainsKey(Module))
                {
                    Logger.Error("Couldn't find permissions or module in SubscriptionDetails", nameof(ParseLicenseEditionAndFeaturesByModule));
                }
                else
                {
                    UpdateIfSessionURS(ParsedMessage[Permissions][Module].ToObject<string>());
                }

                // If module was missing or unrecognised, IsSessionURS keeps whatever value it
                // already had. For example, module "UNATTENDED_ACCESS" sets it true and selects
                // remote_access_license, while "REMOTE_SUPPORT" sets it false and selects
                // remote_support_license. If the selected block is absent, neither the edition nor
                // the map changes.
                if (SessionDetails.IsSessionURS && ParsedMessage.ContainsKey(RemoteAccessLicense))
                {
                    ProcessLicenseEditionAndFeatures(ParsedMessage[RemoteAccessLicense].ToObject<JObject>());
                }
                else if (!SessionDetails.IsSessionURS && ParsedMessage.ContainsKey(RemoteSupportLicense))
                {
                    ProcessLicenseEditionAndFeatures(ParsedMessage[RemoteSupportLicense].ToObject<JObject>());
                }
                else
                {
                    Logger.Error("Couldn't find license details in SubscriptionDetails", nameof(ParseLicenseEditionAndFeaturesByModule));
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Edition and features are read independently, so a block missing one of them still
        /// applies the other.
        /// </summary>
        private void ProcessLicenseEditionAndFeatures(JObject LicenseEditionAndFeatures)
        {
            try
            {
                if (LicenseEditionAndFeatures.ContainsKey(Edition))
                {
                    UpdateEditionType(LicenseEditionAndFeatures[Edition].ToObject<string>());
                }
                else
                {
                    Logger.Error("Couldn't find edition in LicenseEditionAndFeatures of SubscriptionDetails", nameof(ProcessLicenseEditionAndFeatures));
                }

                if (LicenseEditionAndFeatures.ContainsKey(Features))
                {
                    UpdateFeaturesAvailabilityBasedOnLicenseAndSessionType(LicenseEditionAndFeatures[Features].ToObject<string[]>());
                }
                else
                {
                    Logger.Error("Couldn't find features in LicenseEditionAndFeatures of SubscriptionDetails", nameof(ProcessLicenseEditionAndFeatures));
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Runs in its own task. It writes only LicenseType, so it shares no state with the other
        /// three tasks.
        /// </summary>
        private void ProcessLicenseType(JObject ParsedMessage)
        {
            try
            {
                if (ParsedMessage.ContainsKey("license_type"))
                {
                    UpdateLicenseType(ParsedMessage["license_type"].ToObject<string>());
                }
                else
                {
                    Logger.Error("Couldn't find license_type in SubscriptionDetails", nameof(ProcessLicenseType));
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Reads one string field and hands it to the setter lambda. Each call has its own try, so
        /// a missing or badly typed field is logged or crash-handled without stopping the caller's
        /// remaining fields.
        /// </summary>
        private void UpdateClientDetails(JObject ClientDetails, string Key, Action<string> UpdateAction)
        {
            try
            {
                if (ClientDetails.ContainsKey(Key))
                {
                    UpdateAction(ClientDetails[Key].ToObject<string>());
                }
                else
                {
                    Logger.Error($"Couldn't find {Key} in ClientDetails of SubscriptionDetails", nameof(UpdateClientDetails));
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Copies four identifiers from the client_details object into SessionDetails. A missing
        /// client_details object returns early, so none of the four is updated.
        /// </summary>
        private void ProcessClientDetails(JObject ParsedMessage)
        {
            try
            {
                if (!ParsedMessage.ContainsKey("client_details"))
                {
                    Logger.Error("Couldn't find client_details in SubscriptionDetails", nameof(ProcessClientDetails));
                    return;
                }
                var ClientDetails = ParsedMessage["client_details"].ToObject<JObject>();

                // Each field is independent; for example, a message without emailId still updates
                // zsoid, clientId and zuid.
                UpdateClientDetails(ClientDetails, "zsoid", value => SessionDetails.Zsoid = value);
                UpdateClientDetails(ClientDetails, "clientId", value => SessionDetails.ClientID = value);
                UpdateClientDetails(ClientDetails, "emailId", value => SessionDetails.TechnicianEmail = value);
                UpdateClientDetails(ClientDetails, "zuid", value => SessionDetails.Zuid = value);
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Only VIEW_ONLY_ACCESS is read from client_properties, and it is forwarded straight to
        /// subscribers rather than stored on this class.
        /// </summary>
        private void ProcessClientProperties(JObject ParsedMessage)
        {
            try
            {
                if (ParsedMessage.ContainsKey("client_properties"))
                {
                    var ClientProperties = ParsedMessage["client_properties"].ToObject<JObject>();
                    if (ClientProperties.ContainsKey("VIEW_ONLY_ACCESS"))
                    {
                        // ToObject<bool> throws if the value cannot be converted to a bool; that
                        // goes to the crash handler and the event is not raised.
                        this.UpdateIsViewOnlyAccess?.Invoke(this, ClientProperties["VIEW_ONLY_ACCESS"].ToObject<bool>());
                    }
                    else
                    {
                        Logger.Error($"Couldn't find VIEW_ONLY_ACCESS in ClientProperties of SubscriptionDetails", nameof(ProcessClientProperties));
                    }
                }
                else
                {
                    Logger.Error("Couldn't find client_properties in SubscriptionDetails", nameof(ProcessClientProperties));
                    // This return is the last statement on that path anyway.
                    return;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        #endregion

        #region Event Calls

        /// <summary>
        /// Handles the processor's subscription-details message and blocks the raising thread until
        /// every part of it has been applied.
        /// </summary>
        private void RenderingEngineMsgsProcessor_ParseSubscriptionDetails(object sender, string SubscriptionDetails)
        {
            try
            {
                // Removes any leading and trailing double-quote characters; for example, a payload
                // arriving as "\"{...}\"" becomes {...}. Quotes inside the JSON are left alone.
                SubscriptionDetails = SubscriptionDetails.Trim('"');
                // Invalid JSON throws here, before any task starts, so nothing in the map or
                // SessionDetails changes for that message.
                JObject ParsedMessage = JObject.Parse(SubscriptionDetails);

                // The first three tasks write disjoint state: LicenseType, four SessionDetails
                // identifiers, and the view-only event. The map and IsSessionURS are touched only
                // by the fourth task. Each task body catches its own exceptions.
                Task.WaitAll(new List<Task>() { 
                    Task.Run(() => ProcessLicenseType(ParsedMessage)),
                    Task.Run(() => ProcessClientDetails(ParsedMessage)),
                    Task.Run(() => ProcessClientProperties(ParsedMessage)),
                    Task.Run(() => {
                        // Must stay ahead of ProcessPermissions and inside the same task. It sets
                        // IsSessionURS, which the permission pass reads, and writes the
                        // RestrictedByAdmin values that the permission pass then raises to
                        // Available.
                        ParseLicenseEditionAndFeaturesByModule(ParsedMessage);
                        ProcessPermissions(ParsedMessage);
                    })
                }.ToArray());
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Detaches both handlers so this instance stops receiving processor messages. Exceptions
        /// here are only logged as fatal, not handed to the crash handler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {

                RenderingEngineMsgsProcessor.ParseSubscriptionDetails -= RenderingEngineMsgsProcessor_ParseSubscriptionDetails;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}", nameof(RenderingEngineMsgsProcessor_UnsubscribeAllEvents));
            }
        }

        /// <summary>
        /// Maps the top-level license_type string onto LicenseType; the comparison is
        /// case-sensitive, so "trial" falls through to the log.
        /// </summary>
        private void UpdateLicenseType(string value)
        {
            try
            {
                switch (value)
                {
                    case "TRIAL":
                        LicenseType = LicenseType.Trial;
                        break;
                    case "LICENSED":
                        LicenseType = LicenseType.Licensed;
                        break;
                    default:
                        Logger.Error($"Unhandled license type: {value}", nameof(UpdateLicenseType));
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Only UNATTENDED_ACCESS touches IsAssistRunningAsService. REMOTE_SUPPORT clears
        /// IsSessionURS but leaves that second flag at whatever value it already had.
        /// </summary>
        private void UpdateIfSessionURS(string value)
        {
            try
            {
                switch (value)
                {
                    case "REMOTE_SUPPORT":
                        SessionDetails.IsSessionURS = false;
                        break;
                    case "UNATTENDED_ACCESS":
                        SessionDetails.IsSessionURS = true;
                        SessionDetails.IsAssistRunningAsService = true;
                        break;
                    default:
                        Logger.Error($"Unhandled license type: {value}", nameof(UpdateIfSessionURS));
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Maps the licence block's edition string onto EditionType, case-sensitively. An unknown
        /// value is logged and the previous edition stays.
        /// </summary>
        private void UpdateEditionType(string value)
        {
            try
            {
                switch (value)
                {
                    case "TRIAL":
                        EditionType = EditionType.Trial;
                        break;
                    case "FREE":
                        EditionType = EditionType.Free;
                        break;
                    case "STANDARD":
                        EditionType = EditionType.Standard;
                        break;
                    case "PROFESSIONAL":
                        EditionType = EditionType.Professional;
                        break;
                    case "ENTERPRISE":
                        EditionType = EditionType.Enterprise;
                        break;
                    default:
                        Logger.Error($"Unhandled edition type: {value}", nameof(UpdateEditionType));
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Licence pass: each feature the licence block lists moves from NotAvailableInEdition to
        /// RestrictedByAdmin, meaning licensed but not yet granted. Strings not handled here are
        /// logged at debug level only, so new server feature names are silently ignored rather than
        /// treated as errors.
        /// </summary>
        private void UpdateFeaturesAvailabilityBasedOnLicenseAndSessionType(string[] FeaturesArray)
        {
            try
            {
                foreach (var Feature in FeaturesArray)
                {
                    switch (Feature)
                    {
                        // URS_ prefixed strings are aliases for the remote-support names, so the
                        // unattended and remote-support licence blocks update the same entries.
                        case "SESSION_TRANSFER_OR_INVITE_TECHNICIAN":
                        case "URS_SESSION_TRANSFER_OR_INVITE_TECHNICIAN":
                            FeatureAvailabilityDictionary[FeaturesList.InviteTechnician] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "TWO_WAY_SCREEN_SHARING":
                            FeatureAvailabilityDictionary[FeaturesList.SwapScreen] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "SEND_CTRL_ALT_DEL":
                        case "URS_SEND_CTRL_ALT_DEL":
                            FeatureAvailabilityDictionary[FeaturesList.CtrlAltDelSupport] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "CLIPBOARD_SHARING":
                            FeatureAvailabilityDictionary[FeaturesList.ClipboardSupport] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "KEYBOARD_AND_MOUSE_CONTROL":
                            FeatureAvailabilityDictionary[FeaturesList.RemoteControl] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "CAPTURE_SCREEN_SHOT":
                        case "URS_CAPTURE_SCREEN_SHOT":
                            FeatureAvailabilityDictionary[FeaturesList.TakeScreenShot] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "REMOTE_PRINT":
                        case "URS_REMOTE_PRINT":
                            FeatureAvailabilityDictionary[FeaturesList.RemotePrint] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "POWER_OPTIONS":
                        case "URS_POWER_OPTIONS":
                            FeatureAvailabilityDictionary[FeaturesList.PowerOptions] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "FILE_TRANSFER":
                        case "URS_FILE_TRANSFER":
                            FeatureAvailabilityDictionary[FeaturesList.FileTransferFull] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "INSTANT_CHAT":
                            FeatureAvailabilityDictionary[FeaturesList.InstantChat] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "SESSION_NOTES":
                        case "URS_SESSION_NOTES":
                            FeatureAvailabilityDictionary[FeaturesList.SessionNotes] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "MULTIPLE_MONITOR_NAVIGATION":
                        case "URS_MULTIPLE_MONITOR_NAVIGATION":
                            FeatureAvailabilityDictionary[FeaturesList.MultiMonitor] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        // One licence string covers two features; the permission pass grants them
                        // separately through DISABLE_INPUT and BLACKEN_SCREEN.
                        case "RESTRICT_USER_INTERACTION":
                        case "URS_RESTRICT_USER_INTERACTION":
                            FeatureAvailabilityDictionary[FeaturesList.DisableInput] = FeatureAvailability.RestrictedByAdmin;
                            FeatureAvailabilityDictionary[FeaturesList.BlackenScreen] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "CREDENTIAL_MANAGER":
                            FeatureAvailabilityDictionary[FeaturesList.CredentialManager] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "DEPLOYMENT":
                            FeatureAvailabilityDictionary[FeaturesList.Deployment] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        default:
                            Logger.Debug($"Unhandled feature: {Feature}", nameof(UpdateFeaturesAvailabilityBasedOnLicenseAndSessionType));
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Admin pass: each granted permission overwrites the entry to Available, whatever the
        /// licence pass left there. Permission strings are not always spelled like licence strings;
        /// for example, SHARE_MY_SCREEN matches TWO_WAY_SCREEN_SHARING, SCREENSHOT matches
        /// CAPTURE_SCREEN_SHOT, and CHAT matches INSTANT_CHAT.
        /// </summary>
        private void UpdateFeaturesAvailabilityBasedOnAdminPermissions(string[] FeaturesArray)
        {
            try
            {
                foreach (var Feature in FeaturesArray)
                {
                    switch (Feature)
                    {
                        case "SESSION_TRANSFER_OR_INVITE_TECHNICIAN":
                            FeatureAvailabilityDictionary[FeaturesList.InviteTechnician] = FeatureAvailability.Available;
                            break;
                        case "SHARE_MY_SCREEN":
                            FeatureAvailabilityDictionary[FeaturesList.SwapScreen] = FeatureAvailability.Available;
                            break;
                        // Together with the URS override below, this is the only way
                        // ElevateToAdminMode leaves its seeded RestrictedByAdmin state.
                        case "SERVICE_MODE":
                            FeatureAvailabilityDictionary[FeaturesList.ElevateToAdminMode] = FeatureAvailability.Available;
                            break;
                        case "SEND_CTRL_ALT_DEL":
                            FeatureAvailabilityDictionary[FeaturesList.CtrlAltDelSupport] = FeatureAvailability.Available;
                            break;
                        case "DISABLE_INPUT":
                            FeatureAvailabilityDictionary[FeaturesList.DisableInput] = FeatureAvailability.Available;
                            break;
                        case "BLACKEN_SCREEN":
                            FeatureAvailabilityDictionary[FeaturesList.BlackenScreen] = FeatureAvailability.Available;
                            break;
                        case "CLIPBOARD_SHARING":
                            FeatureAvailabilityDictionary[FeaturesList.ClipboardSupport] = FeatureAvailability.Available;
                            break;
                        case "KEYBOARD_AND_MOUSE_CONTROL":
                            FeatureAvailabilityDictionary[FeaturesList.RemoteControl] = FeatureAvailability.RestrictedByAdmin;
                            break;
                        case "SCREENSHOT":
                            FeatureAvailabilityDictionary[FeaturesList.TakeScreenShot] = FeatureAvailability.Available;
                            break;
                        case "REMOTE_PRINT":
                            FeatureAvailabilityDictionary[FeaturesList.RemotePrint] = FeatureAvailability.Available;
                            break;
                        case "POWER_OPTIONS":
                            FeatureAvailabilityDictionary[FeaturesList.PowerOptions] = FeatureAvailability.Available;
                            break;
                        case "FILE_TRANSFER":
                            FeatureAvailabilityDictionary[FeaturesList.FileTransferFull] = FeatureAvailability.Available;
                            break;
                        case "SESSION_NOTES":
                            FeatureAvailabilityDictionary[FeaturesList.SessionNotes] = FeatureAvailability.Available;
                            break;
                        case "CHAT":
                            FeatureAvailabilityDictionary[FeaturesList.InstantChat] = FeatureAvailability.Available;
                            break;
                        case "MULTIPLE_MONITOR_NAVIGATION":
                            FeatureAvailabilityDictionary[FeaturesList.MultiMonitor] = FeatureAvailability.Available;
                            break;
                        case "CREDENTIAL_MANAGER":
                            FeatureAvailabilityDictionary[FeaturesList.CredentialManager] = FeatureAvailability.Available;
                            break;
                        case "DEPLOYMENT":
                            FeatureAvailabilityDictionary[FeaturesList.Deployment] = FeatureAvailability.Available;
                            break;
                        default:
                            Logger.Debug($"Unhandled feature: {Feature}", nameof(UpdateFeaturesAvailabilityBasedOnAdminPermissions));
                            break;
                    }
                }

                // In a URS session, elevation is made Available whether or not SERVICE_MODE was
                // granted. This must run before the PowerOptions check below, which reads the
                // result.
                if (SessionDetails.IsSessionURS)
                {
                    FeatureAvailabilityDictionary[FeaturesList.ElevateToAdminMode] = FeatureAvailability.Available;
                }

                // PowerOptions is tied to elevation. For example, in a remote-support session
                // whose licence and permissions both list POWER_OPTIONS but whose permissions lack
                // SERVICE_MODE, PowerOptions is first set Available and then forced back to
                // RestrictedByAdmin here.
                if (FeatureAvailabilityDictionary[FeaturesList.ElevateToAdminMode] == FeatureAvailability.RestrictedByAdmin)
                {
                    FeatureAvailabilityDictionary[FeaturesList.PowerOptions] = FeatureAvailability.RestrictedByAdmin;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Converts the three-state entry into two flags. Available gives (true, false),
        /// RestrictedByAdmin gives (false, true), and NotAvailableInEdition leaves both false,
        /// which lets callers tell "not in this edition" apart from "blocked by admin".
        /// </summary>
        public void CheckIfFeatureAvailable(FeaturesList Feature, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin)
        {
            // Both outs are assigned before the try so that they hold false, a definite value, if
            // the lookup throws and the crash handler is invoked.
            IsFeatureAvailable = false;
            IsFeatureRestrictedByAdmin = false;
            try
            {
                // The map has a key for every defined FeaturesList value, so only a value outside
                // the enum's members could make this indexer throw.
                if (FeatureAvailabilityDictionary[Feature] == FeatureAvailability.Available)
                {
                    IsFeatureAvailable = true;
                    IsFeatureRestrictedByAdmin = false;
                }
                else if (FeatureAvailabilityDictionary[Feature] == FeatureAvailability.RestrictedByAdmin)
                {
                    IsFeatureAvailable = false;
                    IsFeatureRestrictedByAdmin = true;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Public and not called by the parsing path, so it must be invoked after the subscription
        /// message has been handled. Called earlier, it reports only ElevateToAdminMode as
        /// showable, because that is the only seed value that is not NotAvailableInEdition.
        /// CredentialManager has no event here.
        /// </summary>
        public void UpdateUIBasedOnLicense()
        {
            try
            {
                this.UpdateCanIShowInviteTechnician?.Invoke(this, CanIShowThisFeature(FeaturesList.InviteTechnician));
                this.UpdateCanIShowElevateToAdminMode?.Invoke(this, CanIShowThisFeature(FeaturesList.ElevateToAdminMode));
                this.UpdateCanIShowSendCtrlAltDelete?.Invoke(this, CanIShowThisFeature(FeaturesList.CtrlAltDelSupport));
                this.UpdateCanIShowDisableInput?.Invoke(this, CanIShowThisFeature(FeaturesList.DisableInput));
                this.UpdateCanIShowBlackenScreen?.Invoke(this, CanIShowThisFeature(FeaturesList.BlackenScreen));
                this.UpdateCanIShowSendClipboardKeystrokes?.Invoke(this, CanIShowThisFeature(FeaturesList.ClipboardSupport));
                this.UpdateCanIShowRemoteControl?.Invoke(this, CanIShowThisFeature(FeaturesList.RemoteControl));
                this.UpdateCanIShowScreenshot?.Invoke(this, CanIShowThisFeature(FeaturesList.TakeScreenShot));
                this.UpdateCanIShowRemotePrint?.Invoke(this, CanIShowThisFeature(FeaturesList.RemotePrint));
                this.UpdateCanIShowPowerOptions?.Invoke(this, CanIShowThisFeature(FeaturesList.PowerOptions));
                this.UpdateCanIShowFileTransfer?.Invoke(this, CanIShowThisFeature(FeaturesList.FileTransferFull));
                this.UpdateCanIShowChat?.Invoke(this, CanIShowThisFeature(FeaturesList.InstantChat));
                this.UpdateCanIShowSessionNotes?.Invoke(this, CanIShowThisFeature(FeaturesList.SessionNotes));
                this.UpdateCanIShowChooseMonitor?.Invoke(this, CanIShowThisFeature(FeaturesList.MultiMonitor));
                this.UpdateCanIShowShareMyScreen?.Invoke(this, CanIShowThisFeature(FeaturesList.SwapScreen));
                this.UpdateCanIShowSetupUnattendedAccess?.Invoke(this, CanIShowThisFeature(FeaturesList.Deployment));
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Visibility is not permission: a feature is shown when the licence includes it, even if
        /// admin restrictions prevent its use. Callers that need to know whether a feature is
        /// usable should use CheckIfFeatureAvailable instead.
        /// </summary>
        public bool CanIShowThisFeature(FeaturesList Feature)
        {
            try
            {
                // SwapScreen is hidden in URS sessions no matter what the map says, because this
                // check runs before the lookup.
                if (Feature == FeaturesList.SwapScreen && SessionDetails.IsSessionURS)
                {
                    return false;
                }
                if (FeatureAvailabilityDictionary[Feature] == FeatureAvailability.Available || FeatureAvailabilityDictionary[Feature] == FeatureAvailability.RestrictedByAdmin)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                // On failure the feature is reported as hidden.
                return false;
            }

        }

        /// <summary>
        /// Returns a display name for the stored edition. An enum value outside the five cases
        /// yields "Trial" with an error log; an exception yields the empty string.
        /// </summary>
        public string GetEditionName()
        {
            string EditionName = string.Empty;
            try
            {
                switch (EditionType)
                {
                    case EditionType.Trial:
                        EditionName = "Trial";
                        break;
                    case EditionType.Free:
                        EditionName = "Free";
                        break;
                    case EditionType.Standard:
                        EditionName = "Standard";
                        break;
                    case EditionType.Professional:
                        EditionName = "Professional";
                        break;
                    case EditionType.Enterprise:
                        EditionName = "Enterprise";
                        break;
                    default:
                        EditionName = "Trial";
                        Logger.Error($"Unhandled edition type: {EditionType}", nameof(GetEditionName));
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return EditionName;
        }

        /// <summary>
        /// Returns the display label for a feature. A FeaturesList value with no case here, such as
        /// CredentialManager, is logged and yields the empty string, so callers building messages
        /// from this should expect it.
        /// </summary>
        public string GetFeatureName(FeaturesList Feature)
        {
            string FeatureName = string.Empty;
            try
            {
                switch (Feature)
                {
                    case FeaturesList.InviteTechnician:
                        FeatureName = "Invite Technician";
                        break;
                    case FeaturesList.ElevateToAdminMode:
                        FeatureName = "Elevate to Admin Mode";
                        break;
                    case FeaturesList.CtrlAltDelSupport:
                        FeatureName = "Ctrl+Alt+Del Support";
                        break;
                    case FeaturesList.DisableInput:
                        FeatureName = "Disable Input";
                        break;
                    case FeaturesList.BlackenScreen:
                        FeatureName = "Blank Monitor";
                        break;
                    case FeaturesList.ClipboardSupport:
                        FeatureName = "Clipboard Support";
                        break;
                    case FeaturesList.RemoteControl:
                        FeatureName = "Keyboard and Mouse Support";
                        break;
                    case FeaturesList.TakeScreenShot:
                        FeatureName = "ScreenShot";
                        break;
                    case FeaturesList.RemotePrint:
                        FeatureName = "Remote Print";
                        break;
                    case FeaturesList.PowerOptions:
                        FeatureName = "Power Options";
                        break;
                    case FeaturesList.FileTransferFull:
                        FeatureName = "File Transfer";
                        break;
                    case FeaturesList.InstantChat:
                        FeatureName = "Chat";
                        break;
                    case FeaturesList.SessionNotes:
                        FeatureName = "Session Notes";
                        break;
                    case FeaturesList.MultiMonitor:
                        FeatureName = "Multi Monitor";
                        break;
                    case FeaturesList.SwapScreen:
                        FeatureName = "Swap Screen";
                        break;
                    case FeaturesList.Deployment:
                        // The label differs from the enum name; this entry is the one
                        // UpdateUIBasedOnLicense reports through
                        // UpdateCanIShowSetupUnattendedAccess.
                        FeatureName = "Setup URS";
                        break;
                    default:
                        Logger.Error($"Unhandled feature type: {Feature}", nameof(GetFeatureName));
                        break;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return FeatureName;
        }
        #endregion
    }
}
