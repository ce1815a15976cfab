/*
 * Tracks the remote agent's monitors: how many there are, which one is selected, each monitor's
 * current resolution and its available resolutions. It also tracks whether choosing a monitor and
 * popping one out are allowed. The constructor subscribes to several RenderingEngineMsgsProcessor
 * events, a LicenseManager event and AgentDetails.CPFeaturesUpdated. Each handler parses its
 * payload into the properties and raises MonitorListUpdated, MonitorDetailsUpdated or
 * SwitchedMonitor for the views. CurrentScreenResolution is shared by the single-resolution and
 * full-details handlers through UpdateCurrentScreenResolution, which reports whether an entry
 * changed. UnsubscribeAllEvents detaches every handler, and exceptions elsewhere go to
 * CrashHandler with RelaunchNewUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels;
using ViewerUI.Models.AgentDetails;
using CSharpUtils.JsonUtils;

namespace ViewerUI.Models.FeatureDetails
{
    /// <summary>
    /// Monitors are numbered from 1 in both dictionaries and in CurrentMonitor; the full-details
    /// handler maps array index 0 to monitor 1.
    /// </summary>
    public class MonitorDetails : ViewModelBase
    {
        #region In-Class Variables
        private bool _CanIShowThisFeature;
        private bool _IsChooseMonitorEnabled;
        private bool _IsMonitorPopoutEnabled;
        /// <summary>
        /// Maps a monitor number to its available resolutions as "W x H" strings, largest width
        /// first; the resolution-list handler rebuilds it in place.
        /// </summary>
        private Dictionary<int, List<string>> _ResolutionList;
        /// <summary>
        /// Maps a monitor number to its current "W x H" string; it is written only through
        /// UpdateCurrentScreenResolution.
        /// </summary>
        private Dictionary<int, string> _CurrentScreenResolution;
        private int _CurrentMonitor;
        private int _MonitorCount;
        #endregion

        #region Private Properties
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor
        {
            get;
            set;
        }

        private LicenseManager LicenseManager
        {
            get;
            set;
        }

        private AgentDetails.AgentDetails AgentDetails
        {
            get;
            set;
        }
        #endregion

        #region Public Properties
        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set
            {
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged("CanIShowThisFeature");
                }
            }
        }

        public bool IsChooseMonitorEnabled
        {
            get { return _IsChooseMonitorEnabled; }
            set
            {
                if (_IsChooseMonitorEnabled != value)
                {
                    _IsChooseMonitorEnabled = value;
                    OnPropertyChanged("IsChooseMonitorEnabled");
                }
            }
        }

        public bool IsMonitorPopoutEnabled
        {
            get { return _IsMonitorPopoutEnabled; }
            set
            {
                if (_IsMonitorPopoutEnabled != value)
                {
                    _IsMonitorPopoutEnabled = value;
                    OnPropertyChanged("IsMonitorPopoutEnabled");
                }
            }
        }

        /// <summary>
        /// To update monitor list in settings
        /// </summary>
        public event Action MonitorListUpdated;

        /// <summary>
        /// to call to switch monitor
        /// </summary>
        public event Action SwitchedMonitor;

        /// <summary>
        /// To Update Monitor Details in monitor view.
        /// </summary>
        public event Action MonitorDetailsUpdated;        

        public Dictionary<int, List<string>> ResolutionList
        {
            get { return _ResolutionList; }
            set
            {
                if (_ResolutionList != value)
                {
                    _ResolutionList = value;
                    OnPropertyChanged("ResolutionList");
                }
            }
        }

        public Dictionary<int, string> CurrentScreenResolution
        {
            get { return _CurrentScreenResolution; }
            set
            {
                if (_CurrentScreenResolution != value)
                {
                    _CurrentScreenResolution = value;
                    OnPropertyChanged("CurrentScreenResolution");
                }
            }
        }

        public int CurrentMonitor
        {
            get { return _CurrentMonitor; }
            set
            {
                if (_CurrentMonitor != value)
                {
                    _CurrentMonitor = value;
                    // SwitchedMonitor fires before PropertyChanged and only on a real change, so
                    // repeating the same number raises neither. The constructor's assignment of 1
                    // changes the field from 0 before anyone can be subscribed.
                    SwitchedMonitor?.Invoke();
                    OnPropertyChanged("CurrentMonitor");
                }
            }
        }

        public int MonitorCount
        {
            get { return _MonitorCount; }
            set
            {
                if(_MonitorCount != value)
                {
                    _MonitorCount = value;
                    // Choosing is enabled only for more than one monitor: 2 enables it, while 1 or
                    // 0 disables it. UpdateIsChooseMonitorEnabled sets the same flag directly, so
                    // the later of the two wins, and this branch runs only when the count actually
                    // changes.
                    if(value > 1)
                    {
                        IsChooseMonitorEnabled = true;
                    }
                    else
                    {
                        IsChooseMonitorEnabled = false;
                    }
                    OnPropertyChanged("MonitorCount");
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The feature list is not checked here, so IsMonitorPopoutEnabled turns true only when
        /// CPFeaturesUpdated fires after this constructor. A null dependency throws at its += and
        /// goes to CrashHandler, and the subscriptions after it are not made.
        /// </summary>
        public MonitorDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager, AgentDetails.AgentDetails AgentDetails)
        {
            try
            {
                this.LicenseManager = LicenseManager;
                this.AgentDetails = AgentDetails;

                IsChooseMonitorEnabled = false;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                ResolutionList = new Dictionary<int, List<string>>();
                CurrentScreenResolution = new Dictionary<int, string>();

                CurrentMonitor = 1;
                MonitorCount = 1;
                IsMonitorPopoutEnabled = false;

                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                this.AgentDetails.CPFeaturesUpdated += AgentDetails_CPFeaturesUpdated;
                this.RenderingEngineMsgsProcessor.UpdateIsChooseMonitorEnabled += RenderingEngineMsgsProcessor_UpdateIsChooseMonitorEnabled;
                this.LicenseManager.UpdateCanIShowChooseMonitor += LicenseManager_UpdateCanIShowChooseMonitor;
                this.RenderingEngineMsgsProcessor.UpdateAgentResolution += RenderingEngineMsgsProcessor_UpdateAgentResolution;
                this.RenderingEngineMsgsProcessor.UpdateMonitorResolutionDetails += RenderingEngineMsgsProcessor_UpdateMonitorResolutionDetails;                        
                this.RenderingEngineMsgsProcessor.UpdateCurrentMonitor += RenderingEngineMsgsProcessor_UpdateCurrentMonitor;
                this.RenderingEngineMsgsProcessor.UpdateMonitorCount += RenderingEngineMsgsProcessor_UpdateMonitorCount;
                this.RenderingEngineMsgsProcessor.UpdateMonitorDetails += RenderingEngineMsgsProcessor_UpdateMonitorDetails;
                Logger.Info("Monitor details initialized successfully");
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
        #endregion 

        #region Event Handlers
        private void RenderingEngineMsgsProcessor_UpdateIsChooseMonitorEnabled(object sender, bool IsChooseMonitorEnabled)
        {
            try
            {
                this.IsChooseMonitorEnabled = IsChooseMonitorEnabled;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void AgentDetails_CPFeaturesUpdated()
        {
            try
            {
                // The name match is exact and case-sensitive. The flag is only ever set true, so a
                // later list without monitor_popout leaves it as it is.
                if (AgentDetails.CPFeaturesList.Exists(CPFeature => CPFeature.name == "monitor_popout"))
                {
                    IsMonitorPopoutEnabled = true;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Detaches all nine handlers, including those on LicenseManager and AgentDetails; failures
        /// are only logged.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                RenderingEngineMsgsProcessor.UpdateIsChooseMonitorEnabled -= RenderingEngineMsgsProcessor_UpdateIsChooseMonitorEnabled;
                LicenseManager.UpdateCanIShowChooseMonitor -= LicenseManager_UpdateCanIShowChooseMonitor;
                RenderingEngineMsgsProcessor.UpdateAgentResolution -= RenderingEngineMsgsProcessor_UpdateAgentResolution;
                RenderingEngineMsgsProcessor.UpdateMonitorResolutionDetails -= RenderingEngineMsgsProcessor_UpdateMonitorResolutionDetails;
                RenderingEngineMsgsProcessor.UpdateCurrentMonitor -= RenderingEngineMsgsProcessor_UpdateCurrentMonitor;
                RenderingEngineMsgsProcessor.UpdateMonitorCount -= RenderingEngineMsgsProcessor_UpdateMonitorCount;
                RenderingEngineMsgsProcessor.UpdateMonitorDetails -= RenderingEngineMsgsProcessor_UpdateMonitorDetails;

                AgentDetails.CPFeaturesUpdated -= AgentDetails_CPFeaturesUpdated;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message, "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }

        private void LicenseManager_UpdateCanIShowChooseMonitor(object sender, bool CanIShowThisFeature)
        {
            try
            {
                this.CanIShowThisFeature = CanIShowThisFeature;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateAgentResolution(object sender, string CurrentAgentResolution)
        {
            try
            {
                // Expects one monitor's size, e.g. {"monitor":2,"width":1920,"height":1080}, which
                // is stored as CurrentScreenResolution[2] = "1920 x 1080". MonitorDetailsUpdated
                // fires only if that entry was new or different. A missing key throws and goes to
                // CrashHandler.
                var ReceivedResolutionObj = JObject.Parse(CurrentAgentResolution);
                int Monitor = ReceivedResolutionObj["monitor"].ToObject<int>();
                string Resolution = ReceivedResolutionObj["width"].ToObject<string>() + " x " + ReceivedResolutionObj["height"].ToObject<string>();
                if (UpdateCurrentScreenResolution(Monitor, Resolution))
                {
                    MonitorDetailsUpdated?.Invoke();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateMonitorResolutionDetails(object sender, string MonitorResolutionList)
        {
            try
            {
                var jsonObj = JObject.Parse(MonitorResolutionList);

                // Cleared in place, so no PropertyChanged is raised for ResolutionList and
                // MonitorListUpdated is the only signal. If parsing fails midway, the dictionary
                // is left partly filled.
                ResolutionList.Clear();

                // Keys must run contiguously from Monitor1: the loop stops at the first missing
                // number, so a payload with Monitor1 and Monitor3 yields only monitor 1.
                for (int i = 1; (jsonObj.ContainsKey($"Monitor{i}")); i++)
                {
                    string key = $"Monitor{i}";

                    // Sorted by width and then height, both descending: 1280x1024, 1920x1080 and
                    // 1920x1200 become "1920 x 1200", "1920 x 1080", "1280 x 1024". Duplicates are
                    // kept.
                    List<string> values = ((JArray)jsonObj[key])
                                                .OrderByDescending(item => item["width"].Value<int>())
                                                .ThenByDescending(item => item["height"].Value<int>())
                                                .Select(item => $"{item["width"]} x {item["height"]}")
                                                .ToList();
                    ResolutionList[i] = values;
                }
                MonitorListUpdated?.Invoke();
            }
            catch (Exception Ex)
            {
                // The raw payload is logged before the crash handler runs; the ?? keeps a null
                // payload from being passed to the logger.
                Logger.Debug(MonitorResolutionList ?? "");
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateCurrentMonitor(object sender, int CurrentMonitor)
        {
            try
            {
                this.CurrentMonitor = CurrentMonitor;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateMonitorCount(object sender, int MonitorCount)
        {
            try
            {
                this.MonitorCount = MonitorCount;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateMonitorDetails(object sender, string MonitorDetailsJson)
        {
            try
            {
                // The order of steps matters to listeners. MonitorCount is set first and may
                // toggle IsChooseMonitorEnabled, then the resolutions, then CurrentMonitor, whose
                // SwitchedMonitor fires before MonitorDetailsUpdated.
                bool DataChanged = false;

                var MonitorDetails = JObject.Parse(MonitorDetailsJson);
                MonitorCount = JsonUtils.ReadJsonIntValue(MonitorDetails, "count", MonitorCount);

                if (MonitorDetails.ContainsKey("Monitors"))
                {
                    JArray Monitors = MonitorDetails["Monitors"].ToObject<JArray>();
                    // Clearing first makes every monitor in a non-empty array count as new, so
                    // DataChanged is true whenever Monitors has entries and false when it is empty
                    // or absent. Monitors dropped from the array disappear from the dictionary.
                    CurrentScreenResolution.Clear();
                    for (int i = 0; i < Monitors.Count; i++)
                    {
                        var SingleMonitor = (JObject)Monitors[i];
                        // Size comes from the screen bounds, and a missing bound counts as 0: left
                        // 1920, right 3840, top 0 and bottom 1080 give "1920 x 1080" for that
                        // monitor.
                        int width = JsonUtils.ReadJsonIntValue(SingleMonitor, "right", 0) - JsonUtils.ReadJsonIntValue(SingleMonitor, "left", 0);
                        int height = JsonUtils.ReadJsonIntValue(SingleMonitor, "bottom", 0) - JsonUtils.ReadJsonIntValue(SingleMonitor, "top", 0);
                        int MonitorNumber = i + 1;
                        string Resolution = $"{width} x {height}";
                        DataChanged |= UpdateCurrentScreenResolution(MonitorNumber, Resolution);
                    }
                }

                CurrentMonitor = JsonUtils.ReadJsonIntValue(MonitorDetails, "current_monitor", CurrentMonitor);
                if (DataChanged)
                {
                    MonitorDetailsUpdated?.Invoke();
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Returns true when the monitor is new or its string differs. A stored "1920 x 1080" with
        /// a new "1920 x 1080" gives false, while "1280 x 720" gives true and overwrites the entry.
        /// It also returns false after an exception.
        /// </summary>
        private bool UpdateCurrentScreenResolution(int Monitor, string Resolution)
        {
            try
            {
                if (!CurrentScreenResolution.ContainsKey(Monitor) || !Resolution.Equals(CurrentScreenResolution[Monitor]))
                {
                    CurrentScreenResolution[Monitor] = Resolution;
                    return true;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }            
            return false;
        }
        #endregion
    }
}
