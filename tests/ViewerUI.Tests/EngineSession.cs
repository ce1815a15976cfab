using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ViewerUI.Models;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Tests
{
    /// <summary>
    /// The part of the viewer's start that runs without WPF: the processor, the link to the engine
    /// and the crash handler, as App joins them, with the session's details.
    /// </summary>
    internal sealed class EngineSession
    {
        public RenderingEngineMsgsProcessor Processor { get; } = new RenderingEngineMsgsProcessor();
        public SessionDetails SessionDetails { get; }

        public EngineSession(string SessionID = "123456789")
        {
            CrashHandler.CreateInstance(new ChauffeurToRenderingEngine(Processor), Processor);
            // SessionDetails is made from WPF's StartupEventArgs, which do not exist here.
            SessionDetails = (SessionDetails)RuntimeHelpers.GetUninitializedObject(typeof(SessionDetails));
            SessionDetails.SessionID = SessionID;
        }

        public static string DataMessage(object Data, string FromHandle = null)
        {
            return JsonConvert.SerializeObject(new { eMessageType = 3, Message = JsonConvert.SerializeObject(Data), MessageFromHandle = FromHandle });
        }

        public Task SendData(object Data, string FromHandle = null)
        {
            return Processor.HandleParsedMessageFromRenderingEngine(DataMessage(Data, FromHandle));
        }
    }
}
