using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ViewerUI.Models;
using ViewerUI.Services.HttpClient;
using Xunit;

namespace ViewerUI.Tests
{
    public class HttpClientServiceTests
    {
        private readonly EngineSession Session = new EngineSession();

        private HttpClientService CreateClient(string WebServer)
        {
            Session.SessionDetails.WebServer = WebServer;
            Session.SessionDetails.SessionToken = "token-1";
            return new HttpClientService(Session.SessionDetails, new ProxyServerDetails(WebServer, Session.Processor));
        }

        /// <summary>
        /// The UI thread while MainViewModel waits on a request's Result: nothing posted to it runs.
        /// </summary>
        private sealed class BlockedUiThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback Callback, object State) { }
        }

        [Fact]
        public async Task SessionConfigIsPostedForTheSessionWithItsTokenAndTheAnswerReturned()
        {
            var Server = new RecordingHttpServer("{\"representation\":{}}");

            var TestContext = SynchronizationContext.Current;
            // The blocked context is current while the request starts, so any continuation posted
            // back to it is dropped. The request therefore completes only if it never resumes on
            // the captured context.
            SynchronizationContext.SetSynchronizationContext(new BlockedUiThread());
            Task<string> Request = CreateClient(Server.Address).MakeHttpRequestForNonFileContentType(APIType.SessionConfig, null, null, ContentType.PlainText, HttpMethodType.Post);
            // The test's own context is restored right after the call, so the awaits below run as
            // usual.
            SynchronizationContext.SetSynchronizationContext(TestContext);
            // Wait with a timeout instead of await, so that a hang fails after 10 seconds instead
            // of stalling the run.
            Assert.True(Request.Wait(10000));
            string Response = await Request;
            // Served is awaited so the recorded request is complete before it is checked.
            await Server.Served;

            Assert.Equal("{\"representation\":{}}", Response);
            Assert.Equal("POST /api/v1/sessions/123456789/config HTTP/1.1", Server.RequestLine);
            Assert.Equal("Bearer token-1", Server.Headers["Authorization"]);
        }

        [Fact]
        public async Task SessionNotesArePutAsJson()
        {
            var Server = new RecordingHttpServer("{}");
            var Notes = new Dictionary<string, string>() { { "id", "123456789" }, { "notes", "Rebooted twice" } };

            await CreateClient(Server.Address).MakeHttpRequestForNonFileContentType(APIType.SendSessionNotes, null, Notes, ContentType.Json, HttpMethodType.Put);
            await Server.Served;

            Assert.Equal("PUT /api/v1/sessions/123456789/notes HTTP/1.1", Server.RequestLine);
            Assert.StartsWith("application/json", Server.Headers["Content-Type"]);
            Assert.Equal("Rebooted twice", JObject.Parse(Server.Body)["notes"].ToObject<string>());
        }

        [Fact]
        public async Task TheInvitedTechniciansAddressReachesTheServerAsTyped()
        {
            var Server = new RecordingHttpServer("{}");
            // The plus sign must be escaped in the query, because a raw + decodes as a space.
            var Query = new Dictionary<string, string>() { { "email", "tech+1@example.com" } };

            await CreateClient(Server.Address).MakeHttpRequestForNonFileContentType(APIType.InviteTechnician, Query, null, ContentType.PlainText, HttpMethodType.Post);
            await Server.Served;

            string Target = Server.RequestLine.Split(' ')[1];
            Assert.StartsWith("/api/v1/sessions/123456789/invite_technician?email=", Target);
            Assert.Equal("tech+1@example.com", WebUtility.UrlDecode(Target.Substring(Target.IndexOf('=') + 1)));
        }

        [Fact]
        public async Task RequestsGoThroughTheProxyTheEngineGives()
        {
            var Proxy = new RecordingHttpServer("{}");
            // The .invalid domain never resolves, so the request can only succeed through the
            // proxy.
            HttpClientService Client = CreateClient("http://support.invalid");

            // An empty user name and password give a proxy without credentials.
            await Session.SendData(new { DataKey = "UpdateProxyServerDetails", IsProxyGiven = true, ProxyHost = "127.0.0.1", ProxyPort = Proxy.Port, ProxyUserName = "", ProxyPassword = "" });
            await Client.MakeHttpRequestForNonFileContentType(APIType.SessionProperties, null, null, ContentType.PlainText, HttpMethodType.Get);
            await Proxy.Served;

            // Through a proxy, the request line carries the absolute URL.
            Assert.Equal("GET http://support.invalid/api/v1/sessions/123456789/properties HTTP/1.1", Proxy.RequestLine);
        }
    }
}
