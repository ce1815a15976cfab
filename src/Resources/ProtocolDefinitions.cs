/*
 * Collects the command strings, plus one integer request code, exchanged as protocol keywords.
 * They are static readonly fields grouped by name prefix: CMD_ entries, most of them built around
 * SERVICE_MODE, and PO_, QO_ and AT_ entries. Because they are static readonly rather than const,
 * they are read at run time and cannot serve as switch case labels, so code that branches on them
 * needs equality checks.
 */
namespace ViewerUI.Resources
{
    /// <summary>
    /// Command strings exchanged over the protocol; the values must match the other end byte for
    /// byte, so values whose spelling looks odd must not be changed here.
    /// </summary>
    public static class ProtocolDefinitions
    {
        public static readonly string CMD_FWD = "FWD";
        public static readonly string CMD_ATT = "ATT";
        /// <summary>
        /// The SERVICE_MODE values differ only by suffix, so matching must compare whole strings. A
        /// prefix test for SERVICE_MODE would also catch the _OLD, _UAC, _REQUEST, _RESPONSE,
        /// _VIEWERCRED and _ACK entries.
        /// </summary>
        public static readonly string CMD_SERVICE_MODE = "SERVICE_MODE";
        public static readonly string CMD_SERVICE_MODE_OLD = "SERVICE_MODE_OLD";
        public static readonly string CMD_SERVICE_MODE_UAC = "SERVICE_MODE_UAC";
        public static readonly string CMD_SERVICE_MODE_REQUEST = "SERVICE_MODE_REQUEST";
        public static readonly string CMD_SERVICE_MODE_RESPONSE = "SERVICE_MODE_RESPONSE";
        public static readonly string CMD_SUCCESS_CURRENT_ADMIN = "SUCCESS_CURRENT_ADMIN";
        public static readonly string CMD_SERVICE_MODE_VIEWERCRED = "SERVICE_MODE_VIEWERCRED";
        /// <summary>
        /// This is the only non-string entry. It and the LOGIN message on the next line share the
        /// SERVICEMODE_VIEWERCREDS suffix in their names.
        /// </summary>
        public static readonly int CMD_REQUEST_CODE_SERVICEMODE_VIEWERCREDS = 1001;
        public static readonly string CMD_REQUEST_MESSAGE_SERVICEMODE_VIEWERCREDS = "LOGIN";
        public static readonly string CMD_ALREADY_SERVICE_AGENT_RUNNING_IGNORING_SERVICEMODE_REQUEST = "ALREADY_SERVICE_AGENT_RUNNING_IGNORING_SERVICEMODE_REQUEST";
        public static readonly string CMD_RAS_VCRED = "RAS_VCRED";
        public static readonly string CMD_RETRY_LATER = "RETRY_LATER";
        public static readonly string CMD_CONTINUE = "CONTINUE";
        /// <summary>
        /// These two names say VALIDATION but their values say LOGON, so a search for the text of a
        /// received message finds the value, not the name.
        /// </summary>
        public static readonly string CMD_SERVICE_MODE_VALIDATION_SUCCESS = "LOGON_SUCCESS";
        public static readonly string CMD_SERVICE_MODE_VALIDATION_FAILURE = "LOGON_FAILURE";

        public static readonly string CMD_SERVICE_CONFIRM = "SERVICE_CONFIRM";

        public static readonly string CMD_SERVICE_MODE_ACK = "SERVICE_MODE_ACK";

        /// <summary>
        /// These three values keep the PO_ prefix of their field names.
        /// </summary>
        public static readonly string PO_LockScreen = "PO_LOCK_USER";
        public static readonly string PO_LogOff = "PO_LOGOFF_USER";
        public static readonly string PO_ShutDown = "PO_SHUTDOWN";
        /// <summary>
        /// Unlike the three entries above, these values drop the PO_ prefix, so a field name's
        /// prefix says nothing about its value. NORMAL_REBOOT_REQUEST and SAFE_MODE_REBOOT_REQUEST
        /// both end in REBOOT_REQUEST, so only an exact comparison tells the three apart.
        /// </summary>
        public static readonly string PO_Reboot_Request = "REBOOT_REQUEST";
        public static readonly string PO_Normal_Reboot = "NORMAL_REBOOT_REQUEST";
        public static readonly string PO_Safe_Reboot = "SAFE_MODE_REBOOT_REQUEST";
        /// <summary>
        /// Every QO_ field value also starts with QO_, many in a shortened form of the field name;
        /// for example, QO_PerformanceMonitor has the value QO_PERF_MONITOR.
        /// </summary>
        public static readonly string QO_TaskManager = "QO_TASK_MANAGER";
        public static readonly string QO_ControlPanel = "QO_CONTROL_PANEL";
        public static readonly string QO_Registry = "QO_REGISTRY";
        public static readonly string QO_EventViewer = "QO_EVENT_VIEWER";
        public static readonly string QO_Services = "QO_SERVICES";
        public static readonly string QO_PerformanceMonitor = "QO_PERF_MONITOR";
        public static readonly string QO_DeviceManager = "QO_DEVICE_MANAGER";
        public static readonly string QO_GroupPolicyEditor = "QO_GROUP_POLICY";
        public static readonly string QO_LocalSecurityPolicy = "QO_LOCAL_SEC_POLICY";
        public static readonly string QO_ComputerManagement = "QO_COMP_MANAGEMENT";
        public static readonly string QO_CommandPrompt = "QO_CMD_WINDOW";
        public static readonly string QO_NSLookup = "QO_NS_LOOKUP";
        public static readonly string QO_NetworkConnections = "QO_NTW_CONNECTIONS";
        public static readonly string QO_SystemProperties = "QO_SYSTEM_PROPS";
        public static readonly string QO_SystemInformation = "QO_SYSTEM_INFO";
        public static readonly string QO_Firewall = "QO_FIREWALL";
        public static readonly string QO_HelpCentre = "QO_HELP_CENTRE";
        public static readonly string QO_DisplaySettings = "QO_DISP_SETTINGS";
        public static readonly string QO_FileShareManagement = "QO_FILESHARE_MGMT";
        public static readonly string QO_AddRemovePrograms = "QO_ADD_REM_PROGRAM";
        public static readonly string QO_CharacterMap = "QO_CHARACTER_MAP";
        /// <summary>
        /// Close names carry distinct values: QO_FileShareManagement is QO_FILESHARE_MGMT while
        /// QO_FileShareProperty is QO_FSHARE_PROPERTY. Copying a neighbour's value when adding an
        /// entry would make two commands indistinguishable.
        /// </summary>
        public static readonly string QO_FileShareProperty = "QO_FSHARE_PROPERTY";
        public static readonly string QO_ImageMounter = "QO_IMAGE_MOUNTER";
        public static readonly string QO_LanguageSelector = "QO_LANGUAGE_SELECTOR";
        public static readonly string QO_PowerStatistics = "QO_POWER_STATICS";
        public static readonly string QO_SessionProperty = "QO_SESSION_PROPERTY";
        public static readonly string QO_Software = "QO_SYSTEM_SOFTWARE";
        public static readonly string QO_SystemContacts = "QO_SYSTEM_CONTACTS";
        public static readonly string QO_SystemDisk = "QO_SYSTEM_DISK";
        public static readonly string QO_SystemHelp = "QO_SYSTEM_HELP";
        public static readonly string QO_SystemLog = "QO_SYSTEM_LOG";
        public static readonly string QO_SystemMonitor = "QO_SYSTEM_MONITOR";
        public static readonly string QO_SystemTerminal = "QO_SYSTEM_TERMINAL";
        public static readonly string QO_ActivityMonitor = "QO_ACTIVITY_MONITOR";
        public static readonly string QO_DiskUtility = "QO_DISK_UTILS";
        /// <summary>
        /// QO_Terminal and QO_SystemTerminal, like QO_SystemHelp and QO_HelpCentre, are separate
        /// commands with separate values.
        /// </summary>
        public static readonly string QO_Terminal = "QO_TERMINAL";
        public static readonly string QO_ConsoleLog = "QO_CONSOLE_LOG";
        public static readonly string QO_NetworkPreference = "QO_NETWORK_PREF";
        public static readonly string QO_DisplayPreference = "QO_DISPLAY_PREF";
        public static readonly string QO_EnergySaver = "QO_ENERGY_PREF";
        public static readonly string QO_SecurityPrivacy = "QO_SECURITY_PREF";
        public static readonly string QO_SharingPreference = "QO_SHARING_PREF";
        /// <summary>
        /// The AT_ values abbreviate more freely than their names; for example, AT_ConfigureCleanup
        /// is AT_DELTEMP_CONFIG. Look entries up by field name in code and by value in message
        /// traces.
        /// </summary>
        public static readonly string AT_CleanupDisk = "AT_DELETE_TEMP";
        public static readonly string AT_ConfigureCleanup = "AT_DELTEMP_CONFIG";
        public static readonly string AT_TaskScheduler = "AT_SCHEDULT_TASK";
        public static readonly string AT_UpdateGroupPolicy = "AT_GP_UPDATE";
    }
}
