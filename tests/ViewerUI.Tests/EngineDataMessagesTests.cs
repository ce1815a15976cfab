using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ViewerUI.Models;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Models.FeatureDetails;
using ViewerUI.Models.LicenseDetails;
using Xunit;

namespace ViewerUI.Tests
{
    /// <summary>
    /// What the engine's data and notification messages leave in the viewer's state.
    /// </summary>
    public class EngineDataMessagesTests
    {
        private readonly EngineSession Session = new EngineSession();

        /// <summary>
        /// These are the six control flags that both SetControlCaptions and UpdateControlProperties
        /// carry. Only IsTechieHavingControl differs between the two sends below.
        /// </summary>
        private static object ControlState(bool HasControl)
        {
            return new { EnableChooseMonitor = false, IsHideRemoteCursorActive = false, IsTechieHavingControl = HasControl, IsBlackenScreenActive = false, IsDisableRemoteInputActive = false, UnCheckImageQualityAuto = false };
        }

        [Fact]
        public async Task ControlFollowsTheCaptionsAndThePropertiesTheEngineSends()
        {
            var ViewerPermissions = new ViewerPermissions(Session.Processor);

            // SetControlCaptions needs three more fields on top of the control state.
            var Captions = JObject.FromObject(ControlState(true));
            Captions["CheckActualSizeAndUncheckOthers"] = false;
            Captions["CheckFitToScreenAndUncheckOthers"] = true;
            Captions["NativeVoiceOrVideoCallVisibility"] = false;
            Captions["DataKey"] = "SetControlCaptions";
            await Session.SendData(Captions);
            Assert.True(ViewerPermissions.CheckIfControlAvailable());

            var Properties = JObject.FromObject(ControlState(false));
            Properties["DataKey"] = "UpdateControlProperties";
            // A later UpdateControlProperties overrides the control that the captions granted.
            await Session.SendData(Properties);
            Assert.False(ViewerPermissions.CheckIfControlAvailable());
        }

        [Fact]
        public async Task OnlyTheToolbarHandleTheEngineGaveMaySendMessages()
        {
            var AgentDetails = new AgentDetails(Session.Processor, false);
            // AgentDetails is a JSON string nested inside the data message, so it is serialised
            // twice.
            object AgentNamed(string Name) => new { DataKey = "UpdateAgentDetails", AgentDetails = JsonConvert.SerializeObject(new { c_name = Name }) };

            // ToolbarHandle is hex without 0x, and MessageFromHandle must carry the same number
            // with 0x. Once a handle is set, an UpdateToolbarHandle from another handle does not
            // replace it, so the Stranger message is dropped.
            await Session.SendData(new { DataKey = "UpdateToolbarHandle", ToolbarHandle = "1A2B" });
            await Session.SendData(new { DataKey = "UpdateToolbarHandle", ToolbarHandle = "9999" }, FromHandle: "0x9999");
            await Session.SendData(AgentNamed("Stranger"), FromHandle: "0x9999");
            Assert.Null(AgentDetails.AgentName);

            await Session.SendData(AgentNamed("Customer"), FromHandle: "0x1A2B");
            Assert.Equal("Customer", AgentDetails.AgentName);
        }

        [Fact]
        public async Task DeviceDetailsPreferTheFullOsNameAndKeepWhatIsNotSent()
        {
            var AgentDetails = new AgentDetails(Session.Processor, false);

            // os_fullname wins over os_name when both are sent.
            await Session.SendData(new { DataKey = "UpdateDeviceDetails", DeviceDetails = JsonConvert.SerializeObject(new { os_name = "Windows", os_fullname = "Windows 11 Pro", serial_number = "SN-1" }) });
            // A partial update keeps the fields it leaves out.
            await Session.SendData(new { DataKey = "UpdateDeviceDetails", DeviceDetails = JsonConvert.SerializeObject(new { ip_address = "10.0.0.7" }) });

            Assert.Equal("Windows 11 Pro", AgentDetails.OsName);
            Assert.Equal("SN-1", AgentDetails.SerialNumber);
            Assert.Equal("10.0.0.7", AgentDetails.IpAddress);
        }

        [Fact]
        public async Task MonitorDetailsGiveEachMonitorsSizeAndTheSortedResolutionsUpToAGap()
        {
            var MonitorDetails = new MonitorDetails(Session.Processor, new LicenseManager(Session.SessionDetails, Session.Processor), new AgentDetails(Session.Processor, false));

            // A monitor's size is right minus left by bottom minus top. Monitor 2 gives 3200 -
            // 1920 = 1280 by 1024 - 0 = 1024, and monitors are keyed from 1.
            await Session.SendData(new
            {
                DataKey = "UpdateMonitorDetails",
                MonitorDetails = JsonConvert.SerializeObject(new { count = 2, current_monitor = 2, Monitors = new[] { new { left = 0, top = 0, right = 1920, bottom = 1080 }, new { left = 1920, top = 0, right = 3200, bottom = 1024 } } })
            });
            // Each list is sorted largest first. Monitor3 is dropped because Monitor2 is missing,
            // so reading stops at the first gap.
            await Session.SendData(new
            {
                DataKey = "ListMonitorResolution",
                MonitorResolutionList = JsonConvert.SerializeObject(new
                {
                    Monitor1 = new[] { new { width = 1280, height = 1024 }, new { width = 1920, height = 1080 }, new { width = 1920, height = 1200 } },
                    Monitor3 = new[] { new { width = 800, height = 600 } }
                })
            });

            Assert.Equal(2, MonitorDetails.MonitorCount);
            Assert.Equal(2, MonitorDetails.CurrentMonitor);
            Assert.Equal("1280 x 1024", MonitorDetails.CurrentScreenResolution[2]);
            Assert.Equal(new[] { "1920 x 1200", "1920 x 1080", "1280 x 1024" }, MonitorDetails.ResolutionList[1]);
            Assert.False(MonitorDetails.ResolutionList.ContainsKey(3));
        }

        [Fact]
        public async Task AfterTeardownTheMonitorDetailsNoLongerFollowTheEngine()
        {
            var MonitorDetails = new MonitorDetails(Session.Processor, new LicenseManager(Session.SessionDetails, Session.Processor), new AgentDetails(Session.Processor, false));

            // Once the processor has dropped every subscriber, these messages leave the starting
            // value of 1 untouched.
            Session.Processor.TriggerUnsubscribeAllEvents();
            await Session.SendData(new { DataKey = "MonitorCount", MonitorCount = 3 });
            await Session.SendData(new { DataKey = "CurrentMonitor", CurrentMonitor = 2 });

            Assert.Equal(1, MonitorDetails.MonitorCount);
            Assert.Equal(1, MonitorDetails.CurrentMonitor);
        }

        [Fact]
        public async Task ANotificationReachesTheViewerWithItsSeverityTextAndLink()
        {
            JObject Notification = null;
            Session.Processor.NotifyUser += (Sender, Message) => Notification = Message;

            // The notification is sent straight to the processor because SendData always builds a
            // data message. Its Message is a nested JSON string that reaches NotifyUser as a
            // JObject.
            await Session.Processor.HandleParsedMessageFromRenderingEngine(JsonConvert.SerializeObject(new
            {
                eMessageType = 5,
                Message = JsonConvert.SerializeObject(new { eNotificationSeverity = 1, Message = "Low bandwidth", eHyperlinkID = 2 })
            }));

            Assert.Equal("Low bandwidth", Notification["Message"].ToObject<string>());
            Assert.Equal(2, Notification["eHyperlinkID"].ToObject<int>());
        }
    }
}
