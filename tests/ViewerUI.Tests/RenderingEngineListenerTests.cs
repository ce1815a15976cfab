using System;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Services.Communication;
using Xunit;

namespace ViewerUI.Tests
{
    public class RenderingEngineListenerTests
    {
        /// <summary>
        /// One connection carries one message, and disposing the pipe ends it.
        /// </summary>
        private static void SendOnChannel(string Channel, string Message, int Timeout = 5000)
        {
            using (var Pipe = new NamedPipeClientStream(".", Channel, PipeDirection.Out))
            {
                Pipe.Connect(Timeout);
                byte[] Bytes = Encoding.UTF8.GetBytes(Message);
                Pipe.Write(Bytes, 0, Bytes.Length);
            }
        }

        private static async Task WaitFor(Func<bool> Condition)
        {
            // This polls up to 100 times at 50 ms, about five seconds, and never fails by itself;
            // the asserts after it decide.
            for (int i = 0; i < 100 && !Condition(); i++)
                await Task.Delay(50);
        }

        [Fact]
        public async Task AgentDetailsSentOnTheSessionChannelReachTheAgentDetails()
        {
            var Session = new EngineSession("111222333");
            var AgentDetails = new AgentDetails(Session.Processor, false);
            var Listener = new RenderingEngineListener(Session.SessionDetails.SessionID, Message => Session.Processor.HandleParsedMessageFromRenderingEngine(Message));

            // The channel is the fixed prefix followed by the session ID. c_name is URL-decoded,
            // so %20 becomes a space.
            SendOnChannel("EvdezaAssist.NativeViewer.111222333", EngineSession.DataMessage(new { DataKey = "UpdateAgentDetails", AgentDetails = "{\"c_name\":\"Jane%20Doe\",\"c_devicename\":\"PC-01\"}" }));
            await WaitFor(() => AgentDetails.AgentDeviceName != null);

            Assert.Equal("PC-01", AgentDetails.AgentDeviceName);
            Assert.Equal("Jane Doe", AgentDetails.AgentName);
            Listener.DestroyListener();
        }

        [Fact]
        public async Task MessagesOnAnotherSessionsChannelOrAfterTheListenerIsDestroyedAreNotHandled()
        {
            string Received = null;
            var Session = new EngineSession("444555666");
            var Listener = new RenderingEngineListener("444555666", Message => Received = Message);
            var OtherListener = new RenderingEngineListener("777888999", Message => { });

            // This is sent first, so a listener that took the other session's message would fail
            // the assert below.
            SendOnChannel("EvdezaAssist.NativeViewer.777888999", "other session");
            SendOnChannel("EvdezaAssist.NativeViewer.444555666", "this session");
            await WaitFor(() => Received != null);
            Assert.Equal("this session", Received);

            Listener.DestroyListener();
            OtherListener.DestroyListener();
            // This gives the listen loop time to see the cancel and close its pipe. After that
            // nothing serves the channel, and connecting times out.
            await Task.Delay(200);
            Assert.Throws<TimeoutException>(() => SendOnChannel("EvdezaAssist.NativeViewer.444555666", "after teardown", 500));
            Assert.Equal("this session", Received);
        }
    }
}
