/*
 * Holds the on-demand recording state, where Automatic is -1 and sits outside the 0 and 1
 * on-demand states.
 */
namespace ViewerUI.Models.FeatureDetails
{
    public enum OnDemandSessionRecordingStatus
    {
        NotStartedOrPaused = 0,
        Started = 1,
        Automatic = -1
    }
}
