/*
 * Keeps the remote agent's identity and device information for the viewer UI, filled from JSON
 * strings pushed by a RenderingEngineMsgsProcessor. The constructor subscribes to the processor's
 * agent-details and device-details events. Each handler parses its JSON and reassigns the
 * properties, passing each property's current value to JsonUtils as the default argument. Derived
 * values such as IpAddressAndLocation and Model are recomputed inside the setters of their
 * sources, and change notification goes through ViewModelBase. When the processor raises
 * UnsubscribeAllEvents the instance detaches all its handlers, and exceptions in the data handlers
 * go to CrashHandler with RelaunchNewUI.
 */
using CSharpUtils.JsonUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.AgentDetails
{
    /// <summary>
    /// One instance serves one session: it subscribes in its constructor and detaches on the
    /// processor's UnsubscribeAllEvents, and the IsSessionURS flag fixed at construction decides
    /// which name DisplayName uses.
    /// </summary>
    public class AgentDetails : ViewModelBase
    {
        /// <summary>
        /// Kept so the unsubscribe handler detaches from the same processor instance the
        /// constructor subscribed to.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor
        {
            get;
            set;
        }

        /// <summary>
        /// Raised only after CPFeaturesList has been replaced from CP_FEATURES_SUPPORTED, so
        /// listeners such as MonitorDetails read the new list; it is not raised when that key is
        /// absent.
        /// </summary>
        public event Action CPFeaturesUpdated;

        #region Agent Details
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        private string _AgentName;
        public string AgentName
        {
            get { return _AgentName; }
            set
            {
                if (_AgentName != value)
                {
                    _AgentName = value;
                    OnPropertyChanged("AgentName");
                }
            }
        }

        private string _AgentEmail;
        public string AgentEmail
        {
            get { return _AgentEmail; }
            set
            {
                if (_AgentEmail != value)
                {
                    _AgentEmail = value;
                    OnPropertyChanged("AgentEmail");
                }
            }
        }

        private string _AgentLocation;
        public string AgentLocation
        {
            get { return _AgentLocation; }
            set
            {
                if (_AgentLocation != value)
                {
                    _AgentLocation = value;
                    IpAddressAndLocation = _AgentIP + " - " + _AgentLocation;
                    OnPropertyChanged("AgentLocation");
                }
            }
        }

        private string _AgentIP;
        public string AgentIP
        {
            get { return _AgentIP; }
            set
            {
                if(_AgentIP != value)
                {
                    _AgentIP = value;
                    if(this.AgentLocation?.Length > 0)
                    {
                        IpAddressAndLocation = (_AgentIP + " - " + _AgentLocation);
                    }
                    else
                    {
                        IpAddressAndLocation = (_AgentIP);
                    }
                    OnPropertyChanged("AgentIP");
                }
            }
        }

        /// <summary>
        /// Derived display value kept in step by the AgentIP and AgentLocation setters; its own
        /// setter only raises the change notification.
        /// </summary>
        private string _IpAddressAndLocation;

        public string IpAddressAndLocation
        {
            get { return _IpAddressAndLocation; }
            set
            {
                if (_IpAddressAndLocation != value)
                {
                    _IpAddressAndLocation = value;
                    OnPropertyChanged("IpAddressAndLocation");
                }
            }
        }

        /// <summary>
        /// This and the other plain auto-properties raise no change notification, so a view bound
        /// to them does not refresh when a handler overwrites them.
        /// </summary>
        public string AgentDeviceName
        {
            get;
            set;
        }

        public string AgentType
        {
            get;
            set;
        }

        public string AgentClientID
        {
            get;
            set;
        }

        public string AgentOS
        {
            get;
            set;
        }

        public string AgentOSVersion
        {
            get;
            set;
        }

        public string AgentModule
        {
            get;
            set;
        }

        public string AgentTechnology
        {
            get;
            set;
        }

        public string AdditionalComments
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed by the constructor; when true, DisplayName uses AgentDeviceName instead of
        /// AgentName.
        /// </summary>
        bool IsSessionURS
        {
            get;
            set;
        }

        public string AgentOSArchitecture
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when CP_ISDEBIAN is present; otherwise it keeps its last value, false before
        /// any message.
        /// </summary>
        public bool IsDebian
        {
            get;
            set;
        }
        #endregion

        #region Device Details
        private string _OsName;
        public string OsName
        {
            get { return _OsName; }
            set
            {
                if (_OsName != value)
                {
                    _OsName = value;
                    OnPropertyChanged("OsName");
                }
            }
        }

        private string _OsVersion;
        public string OsVersion
        {
            get { return _OsVersion; }
            set
            {
                if (_OsVersion != value)
                {
                    _OsVersion = value;
                    OnPropertyChanged("OsVersion");
                }
            }
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public string ServicePack
        {
            get;
            set;
        }

        public string OsFullName
        {
            get;
            set;
        }

        public string ComputerFullName
        {
            get;
            set;
        }

        private string _ComputerName;
        public string ComputerName
        {
            get { return _ComputerName; }
            set
            {
                if (_ComputerName != value)
                {
                    _ComputerName = value;
                    OnPropertyChanged("ComputerName");
                }
            }
        }

        /// <summary>
        /// Holds "-" until UpdateModel sees a non-empty manufacturer or product name; UpdateModel
        /// never puts "-" back.
        /// </summary>
        private string _Model ="-";
        public string Model
        {
            get { return _Model; }
            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        private string _ManufacturerName;
        public string ManufacturerName
        {
            get { return _ManufacturerName; }
            set
            {
                if (_ManufacturerName != value)
                {
                    _ManufacturerName = value;
                    // Model is recomputed before this property's own notification. The device
                    // handler sets ManufacturerName before ManufacturerProductName, so when both
                    // arrive Model first becomes the manufacturer name alone and then "product,
                    // manufacturer".
                    UpdateModel();
                    OnPropertyChanged("ManufacturerName");
                }
            }
        }

        private string _ManufacturerProductName;
        public string ManufacturerProductName
        {
            get { return _ManufacturerProductName; }
            set
            {
                if (_ManufacturerProductName != value)
                {
                    _ManufacturerProductName = value;
                    UpdateModel();
                    OnPropertyChanged("ManufacturerProductName");
                }
            }
        }

        /// <summary>
        /// Model reads "product, manufacturer" when both are present, otherwise whichever one is
        /// non-empty. For example, "Latitude 5420, Dell Inc." When both are empty it keeps its value.
        /// </summary>
        private void UpdateModel()
        {
            // ?.Length > 0 treats null and empty alike, so an empty string from the JSON counts as
            // missing.
            if (_ManufacturerProductName?.Length > 0 && _ManufacturerName?.Length > 0)
            {
                Model = _ManufacturerProductName + ", " + _ManufacturerName;
            }
            else if (_ManufacturerName?.Length > 0)
            {
                Model = _ManufacturerName;
            }
            else if (_ManufacturerProductName?.Length > 0)
            {
                Model = _ManufacturerProductName;
            }
        }


        private string _DomainName;
        public string DomainName
        {
            get { return _DomainName; }
            set
            {
                if (_DomainName != value)
                {
                    _DomainName = value;
                    OnPropertyChanged("DomainName");
                }
            }
        }

        public string DomainControllerName
        {
            get;
            set;
        }

        private string _Processor;
        public string Processor
        {
            get { return _Processor; }
            set
            {
                if (_Processor != value)
                {
                    _Processor = value;
                    OnPropertyChanged("Processor");
                }
            }
        }

        private string _LastBootTime;
        public string LastBootTime
        {
            get { return _LastBootTime; }
            set
            {
                if (_LastBootTime != value)
                {
                    _LastBootTime = value;
                    OnPropertyChanged("LastBootTime");
                }
            }
        }

        private string _MacAddress;
        public string MacAddress
        {
            get { return _MacAddress; }
            set
            {
                if (_MacAddress != value)
                {
                    _MacAddress = value;
                    OnPropertyChanged("MacAddress");
                }
            }
        }

        private string _IpAddress;
        public string IpAddress
        {
            get { return _IpAddress; }
            set
            {
                if (_IpAddress != value)
                {
                    _IpAddress = value;
                    OnPropertyChanged("IpAddress");
                }
            }
        }

        public string SubnetMask
        {
            get;
            set;
        }

        public string DefaultGateway
        {
            get;
            set;
        }

        public string DhcpServer
        {
            get;
            set;
        }

        public bool IsDesktop
        {
            get;
            set;
        }

        public bool WinCertificatePolicy
        {
            get;
            set;
        }

        /// <summary>
        /// Replaced as a whole, never edited in place, when a feature list arrives; the constructor
        /// starts it as an empty list so it can be searched before any message.
        /// </summary>
        private List<CPFeatures> _CPFeaturesList;
        public List<CPFeatures> CPFeaturesList
        {
            get { return _CPFeaturesList; }
            set
            {
                if (_CPFeaturesList != value)
                {
                    _CPFeaturesList = value;
                    OnPropertyChanged("CPFeaturesList");
                }
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// CPFeaturesList is created before the subscriptions so it exists even if no feature
        /// message ever comes. A null processor throws at the first += and the exception goes to
        /// CrashHandler rather than to the caller.
        /// </summary>
        public AgentDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, bool IsSessionURS)
        {
            try
            {
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.IsSessionURS = IsSessionURS;
                CPFeaturesList = new List<CPFeatures>();

                this.RenderingEngineMsgsProcessor.UpdateAgentDetails += RenderingEngineMsgsProcessor_UpdateAgentDetails;
                this.RenderingEngineMsgsProcessor.UpdateDeviceDetails += RenderingEngineMsgsProcessor_UpdateDeviceDetails;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch(Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each ReadJsonStringValue call gets the property's current value as its default argument.
        /// Malformed JSON throws in JObject.Parse before any property is touched; a failure later
        /// in the method leaves the fields already assigned in place.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateAgentDetails(object sender, string AgentDetails)
        {
            try
            {
                var AgentDetailsJSON = JObject.Parse(AgentDetails);

                AgentDeviceName = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_devicename", AgentDeviceName);
                AgentIP = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_ip", AgentIP);
                AgentClientID = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_id", AgentClientID);
                AgentOS = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_os_type", AgentOS);
                AgentOSVersion = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "CP_OS_VERSION", AgentOSVersion);
                AgentModule = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_module", AgentModule);               
                AdditionalComments = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "comment", AdditionalComments);
                AgentOSArchitecture = JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "CP_ARCH", AgentOSArchitecture);

                // Name and email are URL-decoded after reading, so "first%20last" becomes "first
                // last"; WebUtility.UrlDecode also turns '+' into a space.
                AgentName = WebUtility.UrlDecode(JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_name", AgentName));
                AgentEmail = WebUtility.UrlDecode(JsonUtils.ReadJsonStringValue(AgentDetailsJSON, "c_email", AgentEmail));

                if (AgentDetailsJSON.ContainsKey("CP_FEATURES_SUPPORTED"))
                {
                    // The value is itself a JSON string holding an array, hence the second
                    // deserialization: "[{\"name\":\"monitor_popout\",\"subFeatures\":[]}]"
                    // becomes one CPFeatures entry.
                    string CPFeaturesString = AgentDetailsJSON["CP_FEATURES_SUPPORTED"].ToObject<string>();
                    CPFeaturesList = JsonConvert.DeserializeObject<List<CPFeatures>>(CPFeaturesString);
                    Logger.Info("Parsed CP Features : " + CPFeaturesString, "RenderingEngineMsgsProcessor_UpdateAgentDetails");
                    CPFeaturesUpdated?.Invoke();
                }

                // AgentType joins technology and version with a space, e.g. c_tech "Tech" and
                // c_version "2.1" give "Tech 2.1". Without c_tech neither AgentTechnology nor
                // AgentType changes, and c_version alone is ignored.
                if (AgentDetailsJSON.ContainsKey("c_tech"))
                {
                    AgentTechnology = AgentDetailsJSON["c_tech"].ToObject<string>();
                    if (AgentDetailsJSON.ContainsKey("c_version"))
                    {
                        AgentType = AgentTechnology + " " + AgentDetailsJSON["c_version"].ToObject<string>();
                    }
                    else
                    {
                        AgentType = AgentTechnology;
                    }
                }

                // Rewritten on every agent message, even when the name keys were absent; e.g.
                // device name "HOST01" in a URS session gives " - Session with HOST01".
                if (IsSessionURS)
                    DisplayName = " - Session with " + AgentDeviceName;
                else
                    DisplayName = " - Session with " + AgentName;

                if (AgentDetailsJSON.ContainsKey("CP_ISDEBIAN"))
                {
                    IsDebian = AgentDetailsJSON["CP_ISDEBIAN"].ToObject<bool>();
                }
            }
            catch(Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Follows the agent handler's pattern: parse, read each key with the current value as
        /// default, then handle nested and typed keys. It raises no event of its own; only the
        /// notifying setters report changes.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateDeviceDetails(object sender, string DeviceDetails)
        {
            try
            {
                var DeviceDetailsJSON = JObject.Parse(DeviceDetails);

                OsName = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "os_name", OsName);
                // os_fullname is read second with the os_name result as its default, so when both
                // keys are present OsName ends up as the full name. OsFullName is not assigned
                // here.
                OsName = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "os_fullname", OsName);
                OsVersion = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "os_version", OsVersion);
                SerialNumber = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "serial_number", SerialNumber);
                ServicePack = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "service_pack", ServicePack);

                DomainName = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "domain_name", DomainName);
                DomainControllerName = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "domain_controller_name", DomainControllerName);
                Processor = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "processor", Processor);
                MacAddress = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "mac_address", MacAddress);
                IpAddress = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "ip_address", IpAddress);
                SubnetMask = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "subnet_mask", SubnetMask);
                DefaultGateway = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "default_gateway", DefaultGateway);
                DhcpServer = JsonUtils.ReadJsonStringValue(DeviceDetailsJSON, "dhcp_server", DhcpServer);

                // system_details is a nested object; its four fields are read only when it exists.
                if (DeviceDetailsJSON.ContainsKey("system_details"))
                {
                    var SystemDetailsJSON = DeviceDetailsJSON["system_details"].ToObject<JObject>();
                    ComputerFullName = JsonUtils.ReadJsonStringValue(SystemDetailsJSON, "computer_fullname", ComputerFullName);
                    ComputerName = JsonUtils.ReadJsonStringValue(SystemDetailsJSON, "computer_name", ComputerName);
                    ManufacturerName = JsonUtils.ReadJsonStringValue(SystemDetailsJSON, "manufacturer_name", ManufacturerName);
                    ManufacturerProductName = JsonUtils.ReadJsonStringValue(SystemDetailsJSON, "manufacturer_product_name", ManufacturerProductName);
                }

                if(DeviceDetailsJSON.ContainsKey("last_boot_time"))
                {
                    // last_boot_time is taken as milliseconds elapsed since boot, not a timestamp,
                    // so boot time is local now minus that span: 7,200,000 received at 3:30 PM
                    // gives 1:30 PM the same day. A non-numeric value makes long.Parse throw. The
                    // format uses a 12-hour clock with AM/PM, and the month and AM/PM text follow
                    // the current culture.
                    long NoOfMilliseconds = long.Parse(DeviceDetailsJSON["last_boot_time"].ToObject<string>());
                    DateTime dateOccurred = DateTime.Now;
                    dateOccurred = dateOccurred.AddMilliseconds(-NoOfMilliseconds);
                    LastBootTime = dateOccurred.ToString("dd MMM yyyy hh:mm tt");
                }

                // These flags change only when their key is present; otherwise they keep their
                // last value, false before any message.
                if (DeviceDetailsJSON.ContainsKey("is_desktop"))
                {
                    IsDesktop = DeviceDetailsJSON["is_desktop"].ToObject<bool>();
                }

                if (DeviceDetailsJSON.ContainsKey("win_certificate_policy"))
                {
                    WinCertificatePolicy = DeviceDetailsJSON["win_certificate_policy"].ToObject<bool>();
                }

                Logger.Info("Successfully parsed Device Details JSON ", "RenderingEngineMsgsProcessor_UpdateDeviceDetails");
            }
            catch(Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Removes all three handlers, this one included, so later raises of these events no longer
        /// reach this instance. Failures here are only logged, whereas the other handlers send them
        /// to CrashHandler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UpdateAgentDetails -= RenderingEngineMsgsProcessor_UpdateAgentDetails;
                RenderingEngineMsgsProcessor.UpdateDeviceDetails -= RenderingEngineMsgsProcessor_UpdateDeviceDetails;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message, "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }
        #endregion
    }

    /// <summary>
    /// Deserialization target for each CP_FEATURES_SUPPORTED entry; Newtonsoft.Json binds the
    /// lowercase JSON keys to these properties.
    /// </summary>
    public class CPFeatures
    {
        public string name { get; set; }

        public List<string> subFeatures { get; set; }

        /// <summary>
        /// These defaults mean an entry without a name or subFeatures key reads as an empty string
        /// or empty list rather than null.
        /// </summary>
        public CPFeatures()
        {
            subFeatures = new List<string>();
            name = "";
        }
    }
}
