/*
 * Gives why a session lost its connection; an unset value reads as ConnectionLostOnTechnicianSide,
 * which is 0.
 */
namespace ViewerUI.ViewModels
{
    public enum LostConnectionReason
    {
        ConnectionLostOnTechnicianSide = 0,
        ConnectionLostOnAgentSide = 1,
        AgentLoggedOff = 2
    }
}
