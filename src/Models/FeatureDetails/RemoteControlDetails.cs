using System;
using ViewerUI.Models.LicenseDetails;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Models.FeatureDetails
{
    /// <summary>
    /// Holds only the visibility flag for remote control; nothing in this class subscribes to any
    /// event, so CanIShowThisFeature stays false unless set from outside.
    /// </summary>
    public class RemoteControlDetails : ViewModelBase
    {
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        private LicenseManager LicenseManager { get; set; }

        private bool _CanIShowThisFeature;

        public bool CanIShowThisFeature
        {
            get { return _CanIShowThisFeature; }
            set { if (_CanIShowThisFeature != value) { _CanIShowThisFeature = value; OnPropertyChanged("CanIShowThisFeature"); } }
        }

        public RemoteControlDetails(RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, LicenseManager LicenseManager)
        {
            // Any failure while storing the dependencies relaunches the UI through the crash
            // handler instead of propagating to the caller.
            try
            {
                this.LicenseManager = LicenseManager;
                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;

                Logger.Info("Remote Control Details initialized successfully");
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }
        }
    }
}
