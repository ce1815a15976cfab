/*
 * Builds and sends the viewer's web server requests and returns each response body as a string. A
 * caller passes an APIType, which picks a path template; FormRequestURL fills that template with
 * the escaped session ID and joins it to the web server address, adding a query string when one is
 * given. The request then carries a JSON body and a bearer token when those are present. A single
 * HttpClient built from the proxy settings serves all requests, and it is replaced whenever
 * ProxyServerDetails raises ReconnectHttpClient, until UnsubscribeAllEvents detaches both
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using ViewerUI.Models;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Services.HttpClient
{
    #region Interface, Enums

    /// <summary>
    /// Download has no case of its own in GetHttpMethod, so it is sent as a GET, the same as Get.
    /// </summary>
    public enum HttpMethodType
    {
        Get = 0,
        Post = 1,
        Put = 2,
        Download = 3
    }

    /// <summary>
    /// Every member has a path in APIPaths. A value outside the 15 listed makes the path lookup
    /// throw, and the request method's catch turns that into the failure text.
    /// </summary>
    public enum APIType
    {
        SessionConfig = 0,
        SendFeedback = 1,
        SendLogs = 2,
        SendSessionNotes = 3,
        AgentLocation = 4,
        TechnicianDetails = 5,
        InviteTechnician = 6,
        UploadScreenshot = 7,
        FeatureRestriction = 8,
        InviteCustomer=9,
        SetupURS = 10,
        EncryptCredentials = 11,
        SaveCredentialsToCredentialManager = 12,
        GetCredentialsFromCredentialManager = 13,
        SessionProperties = 14
    }

    public enum ContentType
    {
        PlainText = 0,
        Json = 1,
        URLEncoded = 2,
        MultiPartFormData = 3,
        FileUpload = 4
    }

    /// <summary>
    /// Declares void request methods keyed by APIType; for the download method, the directory and
    /// file name default to empty strings.
    /// </summary>
    public interface IHttpClientService
    {
        void MakeHttpRequestForNonFileContentType(APIType APIType, Dictionary<string, string> ContentDictionary, ContentType ContentType, HttpMethodType HttpMethodType);

        void MakeHttpRequestForFileContentType(APIType APIType, string FilePath, ContentType ContentType, HttpMethodType HttpMethodType);

        void MakeHttpRequestForFileDownload(APIType APIType, string WriteDirectory = "", string FileNameWithExtension = "");
    }

    #endregion Interface, Enums

    /// <summary>
    /// The viewer's client of the support web server. Every request goes to the session's web
    /// server through the proxy the rendering engine gave, and a failed request comes back as the
    /// text of the APIRequestFailed resource instead of an exception.
    /// </summary>
    public class HttpClientService
    {
        /// <summary>
        /// One path a web server API; {0} is the session key.
        /// </summary>
        private static readonly Dictionary<APIType, string> APIPaths = new Dictionary<APIType, string>()
        {
            { APIType.SessionConfig, "/api/v1/sessions/{0}/config" },
            { APIType.SendFeedback, "/api/v1/sessions/{0}/feedback" },
            { APIType.SendLogs, "/api/v1/sessions/{0}/logs" },
            { APIType.SendSessionNotes, "/api/v1/sessions/{0}/notes" },
            { APIType.AgentLocation, "/api/v1/sessions/{0}/agent_location" },
            { APIType.TechnicianDetails, "/api/v1/sessions/{0}/technician" },
            { APIType.InviteTechnician, "/api/v1/sessions/{0}/invite_technician" },
            { APIType.UploadScreenshot, "/api/v1/sessions/{0}/screenshots" },
            { APIType.FeatureRestriction, "/api/v1/sessions/{0}/feature_restrictions" },
            { APIType.InviteCustomer, "/api/v1/sessions/{0}/invite_customer" },
            { APIType.SetupURS, "/api/v1/sessions/{0}/unattended_access" },
            { APIType.EncryptCredentials, "/api/v1/sessions/{0}/encrypt_credentials" },
            { APIType.SaveCredentialsToCredentialManager, "/api/v1/sessions/{0}/credentials" },
            { APIType.GetCredentialsFromCredentialManager, "/api/v1/sessions/{0}/credentials" },
            { APIType.SessionProperties, "/api/v1/sessions/{0}/properties" }
        };

        /// <summary>
        /// Read on every request for the web server address, the session ID and the bearer token.
        /// </summary>
        private readonly SessionDetails SessionDetails;
        /// <summary>
        /// Provides the proxy settings and the two events this instance subscribes to.
        /// </summary>
        private readonly ProxyServerDetails ProxyServerDetails;
        /// <summary>
        /// This field is not readonly because ProxyServerDetails_ReconnectHttpClient replaces it;
        /// each request uses whichever client the field holds when SendAsync is called.
        /// </summary>
        private System.Net.Http.HttpClient HttpClient;

        public HttpClientService(SessionDetails SessionDetails, ProxyServerDetails ProxyServerDetails)
        {
            // The fields are set before CreateHttpClient runs because it reads ProxyServerDetails.
            // The event subscriptions come last, so a failure while building the client leaves no
            // handlers attached.
            try
            {
                this.SessionDetails = SessionDetails;
                this.ProxyServerDetails = ProxyServerDetails;
                HttpClient = CreateHttpClient();
                this.ProxyServerDetails.ReconnectHttpClient += ProxyServerDetails_ReconnectHttpClient;
                this.ProxyServerDetails.UnsubscribeAllEvents += ProxyServerDetails_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                // Any failure goes to the crash handler with RelaunchNewUI; if no crash handler
                // instance exists, the exception goes no further.
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Returns the response body on a 2xx status. A non-success status or any exception,
        /// including a malformed address or an unknown APIType, yields GetRequestFailedText.
        /// QueryDictionary fills the query string and ContentDictionary becomes the body, and
        /// either may be null.
        /// </summary>
        public async Task<string> MakeHttpRequestForNonFileContentType(APIType APIType, Dictionary<string, string> QueryDictionary, Dictionary<string, string> ContentDictionary, ContentType ContentType, HttpMethodType HttpMethodType)
        {
            try
            {
                // The URL is built inside the try, so a bad web server value fails the request
                // instead of throwing to the caller; the using disposes the request together with
                // its content.
                using (var Request = new HttpRequestMessage(GetHttpMethod(HttpMethodType), FormRequestURL(APIType, QueryDictionary)))
                {
                    if (ContentDictionary != null)
                    {
                        // Every request with a body sends it as JSON.
                        Request.Content = new StringContent(JsonConvert.SerializeObject(ContentDictionary), Encoding.UTF8, "application/json");
                    }
                    // A null or empty token sends the request with no Authorization header at all.
                    if (!string.IsNullOrEmpty(SessionDetails.SessionToken))
                    {
                        // TryAddWithoutValidation skips header format checks, so an unusual token
                        // is sent as it is instead of throwing.
                        Request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + SessionDetails.SessionToken);
                    }

                    // Callers on the UI thread wait on the result, so nothing here resumes on it.
                    using (HttpResponseMessage Response = await HttpClient.SendAsync(Request).ConfigureAwait(false))
                    {
                        // The body is read before the status check so the same string can be
                        // returned on success; on failure it is dropped.
                        string ResponseContent = await Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (Response.IsSuccessStatusCode)
                        {
                            return ResponseContent;
                        }
                        // Only the numeric status code is logged, for example 500, and not the
                        // response body.
                        Logger.Error($"{APIType} request failed with status {(int)Response.StatusCode}");
                    }
                }
            }
            catch (Exception Ex)
            {
                // Only the message is logged and nothing is rethrown, so network, URL and lookup
                // errors all end in the same failure text.
                Logger.Error($"{APIType} request failed: {Ex.Message}");
            }
            // This is reached both after a non-success status and after the catch.
            return GetRequestFailedText();
        }

        private static string GetRequestFailedText()
        {
            // Reads the APIRequestFailed entry from the application's resource dictionary and
            // returns it as text.
            return Application.Current.Resources["APIRequestFailed"].ToString();
        }

        /// <summary>
        /// A web server given without a scheme is reached over https.
        /// </summary>
        private string FormRequestURL(APIType APIType, Dictionary<string, string> QueryDictionary)
        {
            // A value containing "://" anywhere keeps its own scheme, so an http address stays
            // http.
            string WebServer = SessionDetails.WebServer.Contains("://") ? SessionDetails.WebServer : "https://" + SessionDetails.WebServer;
            // Trailing slashes are trimmed because every path template starts with "/"; without
            // the trim, a server given as "host/" would produce "host//api/...".
            var URL = new StringBuilder(WebServer.TrimEnd('/'));
            // The session ID is escaped before it fills {0}, so a space becomes %20 and "/"
            // becomes %2F instead of adding a path segment. A null ID leaves an empty segment,
            // giving "/api/v1/sessions//config".
            URL.AppendFormat(APIPaths[APIType], Uri.EscapeDataString(SessionDetails.SessionID ?? string.Empty));
            // Each key and value is escaped and the pairs are joined with "&": {a: "x y", b: null}
            // gives "?a=x%20y&b=". A null or empty dictionary adds no "?" at all.
            if (QueryDictionary != null && QueryDictionary.Count > 0)
            {
                URL.Append('?').Append(string.Join("&", QueryDictionary.Select(Pair => Uri.EscapeDataString(Pair.Key) + "=" + Uri.EscapeDataString(Pair.Value ?? string.Empty))));
            }
            return URL.ToString();
        }

        private static HttpMethod GetHttpMethod(HttpMethodType HttpMethodType)
        {
            switch (HttpMethodType)
            {
                case HttpMethodType.Post:
                    return HttpMethod.Post;
                case HttpMethodType.Put:
                    return HttpMethod.Put;
                // Download and any unlisted value fall through to this case and become GET.
                default:
                    return HttpMethod.Get;
            }
        }

        private System.Net.Http.HttpClient CreateHttpClient()
        {
            // UseProxy follows IsProxyGiven, so when no proxy is given the handler uses no proxy
            // at all, not even the system one.
            var Handler = new HttpClientHandler() { UseProxy = ProxyServerDetails.IsProxyGiven };
            if (ProxyServerDetails.IsProxyGiven)
            {
                Handler.Proxy = new WebProxy(ProxyServerDetails.ProxyHost, ProxyServerDetails.ProxyPort);
                // Credentials are added only when the user name is non-empty; the password is
                // passed exactly as stored.
                if (!string.IsNullOrEmpty(ProxyServerDetails.ProxyUserName))
                {
                    Handler.Proxy.Credentials = new NetworkCredential(ProxyServerDetails.ProxyUserName, ProxyServerDetails.ProxyPassword);
                }
            }
            // The client takes ownership of the handler and disposes it along with itself.
            return new System.Net.Http.HttpClient(Handler);
        }

        /// <summary>
        /// Runs when ProxyServerDetails raises ReconnectHttpClient, so every later request uses the
        /// proxy settings as they stand at that moment.
        /// </summary>
        private void ProxyServerDetails_ReconnectHttpClient()
        {
            try
            {
                Logger.Info("Reconnecting the HTTP client with the proxy details");
                // The old client is left to finish the requests already under way.
                HttpClient = CreateHttpClient();
            }
            catch (Exception Ex)
            {
                // If building the new client fails, the field keeps the previous client and the
                // error goes to the crash handler.
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Removing this handler while it runs is allowed because the event's invocation list is
        /// fixed when the event is raised, so neither event reaches this instance afterwards.
        /// </summary>
        private void ProxyServerDetails_UnsubscribeAllEvents()
        {
            try
            {
                ProxyServerDetails.ReconnectHttpClient -= ProxyServerDetails_ReconnectHttpClient;
                ProxyServerDetails.UnsubscribeAllEvents -= ProxyServerDetails_UnsubscribeAllEvents;
            }
            catch (Exception Ex)
            {
                // Unlike the constructor and the reconnect handler, a failure here is only logged
                // at Fatal level and is not passed to the crash handler.
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }
    }
}
