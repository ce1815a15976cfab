/*
 * Holds recording availability and recording type; RecordingType has no zero member, so an unset
 * RecordingType field holds an unnamed 0.
 */
namespace ViewerUI.Models.FeatureDetails
{
    public enum RecordStatus
    {
        Enabled = 0,
        StorageFull = 1,
        NotConfigured = 2,
        NotAvailable = 3
    }
    public enum RecordingType
    {
        Automatic = 1,
        OnDemand = 2,
        Disabled = -1
    }
}
