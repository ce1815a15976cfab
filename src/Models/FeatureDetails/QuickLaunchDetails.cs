/*
 * Tracks which kind of agent is connected and, for a Linux agent, which quick-launch sub-features
 * it offers. The three agent flags start as Windows and are switched by the processor's Mac and
 * Linux events, each setting one flag and clearing the other two. When AgentDetails raises
 * CPFeaturesUpdated, the feature list is searched for the entry named QuickLaunch. Its subFeatures
 * become QuickLaunchLinuxList only if the Linux flag is already set. So the Linux event must come
 * before the features update for the list to fill. UnsubscribeAllEvents removes all four
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using ViewerUI.Models.AgentDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class QuickLaunchDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        /// <summary>
        /// The source of CPFeaturesList and the CPFeaturesUpdated event read by the features
        /// handler.
        /// </summary>
        private AgentDetails.AgentDetails AgentDetails { get; set; }
        private List<string> _QuickLaunchLinuxList;
        /// <summary>
        /// Null until the first non-empty features update. The setter compares references, so only
        /// assigning a different list instance notifies the view.
        /// </summary>
        public List<string> QuickLaunchLinuxList
        {
            get => _QuickLaunchLinuxList;
            set
            {
                if (_QuickLaunchLinuxList != value)
                {
                    _QuickLaunchLinuxList = value;
                    OnPropertyChanged(nameof(QuickLaunchLinuxList));
                }
            }
        }

        private bool _IsWindowsAgent;
        /// <summary>
        /// Starts true and becomes false once either non-Windows agent event fires.
        /// </summary>
        public bool IsWindowsAgent
        {
            get => _IsWindowsAgent;
            set
            {
                if (_IsWindowsAgent != value)
                {
                    _IsWindowsAgent = value;
                    OnPropertyChanged(nameof(IsWindowsAgent));
                }
            }
        }

        private bool _IsMacAgent;
        public bool IsMacAgent
        {
            get => _IsMacAgent;
            set
            {
                if (_IsMacAgent != value)
                {
                    _IsMacAgent = value;
                    OnPropertyChanged(nameof(IsMacAgent));
                }
            }
        }
        private bool _IsLinuxAgent;
        public bool IsLinuxAgent
        {
            get => _IsLinuxAgent;
            set
            {
                if (_IsLinuxAgent != value)
                {
                    _IsLinuxAgent = value;
                    OnPropertyChanged(nameof(IsLinuxAgent));
                }
            }
        }
        public QuickLaunchDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, AgentDetails.AgentDetails AgentDetails)
        {
            try
            {
                // Exactly one of the three flags is true at a time, here and after each agent
                // event.
                IsWindowsAgent = true;
                IsLinuxAgent = false;
                IsMacAgent = false;

                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                this.AgentDetails = AgentDetails;
                // The features subscription is added before the agent events, but the handler only
                // uses the Linux flag at the moment it runs.
                this.AgentDetails.CPFeaturesUpdated += AgentDetails_CPFeaturesUpdated;
                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                // Detaching CPFeaturesUpdated stops any later change to QuickLaunchLinuxList.
                AgentDetails.CPFeaturesUpdated -= AgentDetails_CPFeaturesUpdated;
            }
            catch (Exception ex)
            {
                // Teardown errors are only logged, whereas the other handlers call the crash
                // handler.
                Logger.Fatal($"Fatal Error: {ex.StackTrace}\nErrorMessage: {ex.Message}", "RenderingEngineMsgsProcessor_UnsubscribeAllEvents");
            }
        }

        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                // Sets the new flag before clearing the others, so each flag raises its own change
                // notification.
                IsMacAgent = true;
                IsWindowsAgent = false;
                IsLinuxAgent = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                // Setting the Linux flag does not rebuild the list. A features update that arrived
                // earlier is not reprocessed.
                IsLinuxAgent = true;
                IsWindowsAgent = false;
                IsMacAgent = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        private void AgentDetails_CPFeaturesUpdated()
        {
            try
            {
                // A null or empty feature list returns early and keeps the previous
                // QuickLaunchLinuxList, which is null before any update.
                if(AgentDetails.CPFeaturesList == null || AgentDetails.CPFeaturesList.Count == 0)
                {
                    return;
                }
                // Resetting to an empty list means a non-Linux agent, or a Linux agent with no
                // QuickLaunch entry, ends with an empty list instead of the earlier one.
                QuickLaunchLinuxList = new List<string>();
                if (IsLinuxAgent)
                {
                    // List.Find returns the first entry whose name equals QuickLaunch exactly, or
                    // null if none matches.
                    AgentDetails.CPFeatures QuickLaunchObj = AgentDetails.CPFeaturesList.Find(obj => obj.name == "QuickLaunch");
                    if (QuickLaunchObj != null)
                    {
                        QuickLaunchLinuxList = QuickLaunchObj.subFeatures;
                    }
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
