/*
 * Tracks whether the administrator-task feature may be shown. It starts as true and drops to false
 * when the processor reports a Mac or Linux agent. The constructor subscribes to those two agent
 * events and to UnsubscribeAllEvents. The UnsubscribeAllEvents handler detaches all three
 * subscriptions, including itself. Any exception in the constructor or a handler is passed to the
 * crash handler with RelaunchNewUI.
 */
using System;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    public class AdministratorTaskDetails: ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private bool _CanIShowThisFeature;
        /// <summary>
        /// Bound to the view. The setter notifies only on a real change, so a Mac event followed by
        /// a Linux event raises one notification, not two.
        /// </summary>
        public bool CanIShowThisFeature
        {
            get => _CanIShowThisFeature;
            set
            {
                if (_CanIShowThisFeature != value)
                {
                    _CanIShowThisFeature = value;
                    OnPropertyChanged(nameof(CanIShowThisFeature));
                }
            }
        }

        public AdministratorTaskDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor)
        {
            try
            {
                // Visible by default, so an agent that raises neither event leaves the feature
                // shown.
                CanIShowThisFeature = true;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                this.RenderingEngineMsgsProcessor.MacAgentConnected += RenderingEngineMsgsProcessor_MacAgentConnected;
                this.RenderingEngineMsgsProcessor.LinuxAgentConnected += RenderingEngineMsgsProcessor_LinuxAgentConnected;
                // This subscription lets the processor drive teardown, which also releases the two
                // agent subscriptions above.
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
                RenderingEngineMsgsProcessor.MacAgentConnected -= RenderingEngineMsgsProcessor_MacAgentConnected;
                RenderingEngineMsgsProcessor.LinuxAgentConnected -= RenderingEngineMsgsProcessor_LinuxAgentConnected;
                // Multicast delegates are immutable, so removing this handler inside its own raise
                // does not change the delegate instance already being invoked.
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Nothing in this class sets the flag back to true, so once hidden it stays hidden for the
        /// life of the object.
        /// </summary>
        private void RenderingEngineMsgsProcessor_MacAgentConnected()
        {
            try
            {
                CanIShowThisFeature = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Same effect as the Mac handler: any non-default agent type hides the feature.
        /// </summary>
        private void RenderingEngineMsgsProcessor_LinuxAgentConnected()
        {
            try
            {
                CanIShowThisFeature = false;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
