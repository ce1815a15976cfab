/*
 * Holds two view sizes, with ActualSize as 0; COMMAND numbers the same two choices 22 and 23.
 */
namespace ViewerUI.ViewModels.Commands
{
    public enum SizeCommands
    {
        ActualSize = 0,
        FitToScreen = 1
    }
}
