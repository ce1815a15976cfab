/*
 * View model with no state or commands, used only to select its view.
 */
namespace ViewerUI.ViewModels
{
    public class InvalidSessionKeyViewModel : ViewModelBase
    {
        public InvalidSessionKeyViewModel()
        {

        }
    }
}
