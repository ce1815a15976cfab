using System;
using Newtonsoft.Json.Linq;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.ViewModels.Commands;
using Xunit;

namespace ViewerUI.Tests
{
    public class CommToRenderingEngineFormatterTests
    {
        private readonly CommToRenderingEngineFormatter Formatter = new CommToRenderingEngineFormatter();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own session and crash
        /// handler.
        /// </summary>
        public CommToRenderingEngineFormatterTests()
        {
            // The crash handler the viewer starts with takes the malformed message.
            new EngineSession();
        }

        [Fact]
        public void CommandEventAndDataMessagesCarryTheirTypeAndNumbers()
        {
            // The exact JSON is pinned, key order included, so renumbering these enums or
            // reordering the properties breaks these strings.
            Assert.Equal("{\"eMessageType\":2,\"eCommand\":10}", Formatter.FormOnCommandClickProtocol(COMMAND.REQUEST_CONTROL));
            Assert.Equal("{\"eMessageType\":4,\"eEvent\":14}", Formatter.FormSendEventProtocol(UIEventsToRenderingEngine.EndSession));
            // A data message carries its payload in Message as a string, even when it is a number
            // such as a key code.
            Assert.Equal("{\"eMessageType\":3,\"eEvent\":10,\"Message\":\"65\"}", Formatter.FormSendDataProtocol(UIEventsToRenderingEngine.KeyboardKeyDown, "65"));
        }

        [Fact]
        public void ACrashIsReportedWithTheSharingStartAndTheViewersProcess()
        {
            string CrashData = Formatter.FormCrashDataProtocol("2026-01-31 13:05:09", 4242);

            Assert.Equal("{\"SharingStartedTime\":\"2026-01-31 13:05:09\",\"UIProcessID\":4242}", CrashData);
            // A crash report goes out as the Message of a ViewerUICrash data message.
            Assert.Equal(15, JObject.Parse(Formatter.FormSendDataProtocol(UIEventsToRenderingEngine.ViewerUICrash, CrashData))["eEvent"].ToObject<int>());
        }

        [Fact]
        public void AdminCredentialsGoAsALoginRequestWithTheEncryptedValues()
        {
            // The already encrypted user name and password go out unchanged under requestData.
            JObject Request = JObject.Parse(Formatter.FormEnterAdminCredentialsRequestProtocol(1001, "LOGIN", "CORP", "enc-user", "enc-pass", "public-key"));

            Assert.Equal(1001, Request["requestCode"].ToObject<int>());
            Assert.Equal("LOGIN", Request["requestMessage"].ToObject<string>());
            Assert.Equal("CORP", Request["requestData"]["domain_name"].ToObject<string>());
            Assert.Equal("enc-user", Request["requestData"]["username"].ToObject<string>());
            Assert.Equal("enc-pass", Request["requestData"]["password"].ToObject<string>());
            Assert.Equal("public-key", Request["requestData"]["public_key"].ToObject<string>());
        }

        [Fact]
        public void AReceivedMessageGivesItsTypeEventTextAndHexHandle()
        {
            // eViewerEvent arrives as the enum's name, not its number, and MessageFromHandle as
            // hex text with a 0x prefix.
            ReceivedMsgDataStruct Received = Formatter.ParseReceivedMsgFromRenderingEngine("{\"eMessageType\":4,\"eViewerEvent\":\"ControlAvailable\",\"Message\":\"m\",\"MessageFromHandle\":\"0x1A2B\"}");

            Assert.Equal(MESSAGE_TYPE.Event_Passing, Received.eMessageType);
            Assert.Equal(UIEventsFromRenderingEngine.ControlAvailable, Received.eViewerEvent);
            Assert.Equal("m", Received.Message);
            Assert.Equal(new IntPtr(0x1A2B), Received.MessageFromHandle);
        }

        [Fact]
        public void AMalformedMessageGivesTheDefaults()
        {
            // Parsing bad input does not throw; every field is left at its default.
            ReceivedMsgDataStruct Received = Formatter.ParseReceivedMsgFromRenderingEngine("not json");

            Assert.Equal(MESSAGE_TYPE.Default_Message_Type, Received.eMessageType);
            Assert.Equal(UIEventsFromRenderingEngine.DefaultUIEventsFromRenderingEngine, Received.eViewerEvent);
            Assert.Equal(IntPtr.Zero, Received.MessageFromHandle);
        }
    }
}
