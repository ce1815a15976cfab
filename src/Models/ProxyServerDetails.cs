/*
 * Keeps a proxy configuration (enabled flag, host, port, user name, password) and a web server
 * address in public properties that the RenderingEngineMsgsProcessor updates through events. The
 * constructor subscribes seven handlers to that processor. Five of them copy an incoming value
 * into the matching property, one re-raises a reconnect request as this object's
 * ReconnectHttpClient event, and one detaches all seven and then raises this object's
 * UnsubscribeAllEvents. Errors in the constructor and in the six other handlers go to
 * CrashHandler.Instance with RelaunchNewUI, so CrashHandler.CreateInstance has to have run first.
 * Errors while unsubscribing are only logged.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models
{
    public class ProxyServerDetails
    {
        #region Private Properties

        /// <summary>
        /// Kept so that the unsubscribe handler can detach from the same processor instance it was
        /// attached to in the constructor.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }

        #endregion Private Properties

        #region Constructor

        /// <summary>
        /// AssistWebServer is stored before any subscription, so it keeps its value even if a later
        /// step throws. A null processor makes the first += throw, and the error goes to the crash
        /// handler with no handlers attached.
        /// </summary>
        public ProxyServerDetails(string AssistWebServer, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                this.AssistWebServer = AssistWebServer;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // Each += here has a matching -= in the unsubscribe handler, so any subscription
                // added here needs a removal added there. Removal works with a freshly built
                // delegate because delegates compare equal when they wrap the same target and
                // method.
                this.RenderingEngineMsgsProcessor.UpdateIsProxyGiven += new EventHandler<bool>(RenderingEngineMsgsProcessor_UpdateIsProxyGiven);
                this.RenderingEngineMsgsProcessor.UpdateProxyPort += new EventHandler<int>(RenderingEngineMsgsProcessor_UpdateProxyPort);
                this.RenderingEngineMsgsProcessor.UpdateProxyHost += new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyHost);
                this.RenderingEngineMsgsProcessor.UpdateProxyPassword += new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyPassword);
                this.RenderingEngineMsgsProcessor.UpdateProxyUserName += new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyUserName);
                // The processor's reconnect request is not acted on here; it is passed on to
                // whoever subscribes to this object's ReconnectHttpClient.
                this.RenderingEngineMsgsProcessor.ReconnectHttpClient += new Action(RenderingEngineMsgsProcessor_ReconnectHttpClient);
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += new Action(RenderingEngineMsgsProcessor_UnsubscribeAllEvents);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Runs on whatever thread the processor raises the event on, and the value is stored as-is
        /// with no locking or dispatching.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UpdateIsProxyGiven(object? sender, bool IsProxyGiven)
        {
            try
            {
                this.IsProxyGiven = IsProxyGiven;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateProxyPort(object? sender, int ProxyPort)
        {
            try
            {
                this.ProxyPort = ProxyPort;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateProxyHost(object? sender, string ProxyHost)
        {
            try
            {
                this.ProxyHost = ProxyHost;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateProxyPassword(object? sender, string ProxyPassword)
        {
            try
            {
                this.ProxyPassword = ProxyPassword;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UpdateProxyUserName(object? sender, string ProxyUserName)
        {
            try
            {
                this.ProxyUserName = ProxyUserName;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_ReconnectHttpClient()
        {
            try
            {
                // With no subscriber the null-conditional call does nothing, so the reconnect
                // request is dropped without any log line.
                ReconnectHttpClient?.Invoke();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Detaching comes first so this object receives no further updates. Then this object's own
        /// UnsubscribeAllEvents is raised so its listeners can detach in turn. The handler removes
        /// itself too, so a second raise by the processor does not reach it.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UpdateIsProxyGiven -= new EventHandler<bool>(RenderingEngineMsgsProcessor_UpdateIsProxyGiven);
                RenderingEngineMsgsProcessor.UpdateProxyPort -= new EventHandler<int>(RenderingEngineMsgsProcessor_UpdateProxyPort);
                RenderingEngineMsgsProcessor.UpdateProxyHost -= new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyHost);
                RenderingEngineMsgsProcessor.UpdateProxyPassword -= new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyPassword);
                RenderingEngineMsgsProcessor.UpdateProxyUserName -= new EventHandler<string>(RenderingEngineMsgsProcessor_UpdateProxyUserName);
                RenderingEngineMsgsProcessor.ReconnectHttpClient -= new Action(RenderingEngineMsgsProcessor_ReconnectHttpClient);
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= new Action(RenderingEngineMsgsProcessor_UnsubscribeAllEvents);
                UnsubscribeAllEvents?.Invoke();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one only logs. A failure partway through leaves
                // the remaining handlers attached and skips raising this object's
                // UnsubscribeAllEvents.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The defaults are false, 0 and null until the processor raises the matching update event,
        /// and nothing here checks the port range or the host format.
        /// </summary>
        public bool IsProxyGiven { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyHost { get; set; }
        public string ProxyPassword { get; set; }
        public string ProxyUserName { get; set; }

        /// <summary>
        /// Set only by the constructor in this class; no processor event changes it.
        /// </summary>
        public string AssistWebServer { get; set; }

        #endregion Public Properties

        #region Public Events

        ///<summary>
        ///Event to reconnect the HttpClient with new details
        ///</summary>
        public event Action? ReconnectHttpClient = null;

        ///<summary>
        ///Event to Unsubscribe all the View Model events
        ///</summary>
        public event Action? UnsubscribeAllEvents = null;

        #endregion Public Events
    }
}
