/*
 * Groups the licensing enums: the edition, whether a feature is available, restricted by an admin
 * or absent from the edition, the list of gated features, and trial versus licensed status.
 * EditionType, FeatureAvailability and LicenseType are internal to this assembly, while
 * FeaturesList is public and uses 0 for its default entry.
 */
namespace ViewerUI.Models.LicenseDetails
{
    internal enum EditionType
    {
        Trial = 0,
        Free = 1,
        Standard = 2,
        Professional = 3,
        Enterprise = 4,
    }

    internal enum FeatureAvailability
    {
        NotAvailableInEdition = 0,
        Available = 1,
        RestrictedByAdmin = 2,
    }

    public enum FeaturesList
    {
        Default_FeatureEnum=0,
        InviteTechnician=1,
        ElevateToAdminMode=2,
        CtrlAltDelSupport=3,
        DisableInput=4,
        BlackenScreen=5,
        ClipboardSupport=6,
        RemoteControl=7,
        TakeScreenShot=8,
        RemotePrint=9,
        PowerOptions=10,
        FileTransferFull=11,
        InstantChat=12,
        SessionNotes=13,
        MultiMonitor=14,
        SwapScreen=15,
        CredentialManager=16,
        Deployment=17,
    }

    internal enum LicenseType
    {
        Trial = 0,
        Licensed = 1,
    }
}
