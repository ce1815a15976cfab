/*
 * Starts or stops on-demand session recording by sending a flag to the rendering engine, based on
 * state held in SessionRecordingDetails. Execute first checks whether the agent supports on-demand
 * recording, then branches on the recording status. It sends the flag only when recording is
 * enabled and the type is on-demand.
 */
#region NameSpaces

using Serilog;
using System;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Models.FeatureDetails;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

#endregion NameSpaces

namespace ViewerUI.ViewModels.Commands
{
    public class SessionRecordingCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly SessionRecordingDetails SessionRecordingDetails;

        public SessionRecordingCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, SessionRecordingDetails SessionRecordingDetails)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.SessionRecordingDetails = SessionRecordingDetails;
            }
            catch (Exception Ex)
            {
                // Unlike the other commands, a constructor failure is only logged as fatal, and
                // the crash handler is not called.
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
            }
        }

        /// <summary>
        /// This Execute has no try/catch, so exceptions, such as a null DataContext cast, propagate
        /// to the caller.
        /// </summary>
        public override void Execute(object parameter)
        {
            // An agent without on-demand support gets a failure notice, and no status is examined.
            if (!SessionRecordingDetails.IsOnDemandSessionRecordingSupportedByAgent)
            {
                (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["Notify.SessionRecording.OldAgentNotSupported"].ToString());
                return;
            }

            switch (SessionRecordingDetails.RecordStatus)
            {
                // Full storage gets a failure notice instead of a recording request.
                case RecordStatus.StorageFull:
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, Application.Current.Resources["Notify.SessionRecording.StorageFull"].ToString());
                    break;
                case RecordStatus.Enabled:
                    if (SessionRecordingDetails.RecordingType == RecordingType.OnDemand)
                    {
                        string SessionRecordingStatus = string.Empty;
                        // The flag toggles the current state. If recording has Started, "0" is
                        // sent to stop it; any other status sends "1" to start it.
                        if (SessionRecordingDetails.OnDemandSessionRecordingStatus != OnDemandSessionRecordingStatus.Started)
                            SessionRecordingStatus = "1";
                        else
                            SessionRecordingStatus = "0";

                        // The flag goes under the EnableSessionRecording event in both directions;
                        // only its value tells start from stop.
                        string FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.EnableSessionRecording, SessionRecordingStatus);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
                    }
                    else
                        Logger.Error("Recording Type is not OnDemand.");
                    break;
                // Any other status only logs an error, and the user gets no notice.
                default:
                    Logger.Error("Unreachable code block in SessionRecordingCommand.");
                    break;
            }
        }
    }
}
